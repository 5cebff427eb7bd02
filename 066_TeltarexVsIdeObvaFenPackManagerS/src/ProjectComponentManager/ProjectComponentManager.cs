using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Pack;
using ObvaFen.Services.Toolchain;
using Teltarex.VsIde.AvrStudio.Utils;
using Teltarex.VsIde.ObvaFen.LocalComponentManagement;
using Teltarex.VsIde.ObvaFen.PackManagerService.DeviceManager;
using Teltarex.VsIde.ObvaFen.PackManagerService.ProxyPackManager;
using Teltarex.VsIde.ObvaFen.Utilities;
using TeltarexPackManagerWrapper;

namespace Teltarex.VsIde.ObvaFen.PackManagerService.ProjectComponentManager
{
	/// <summary>
	/// Adds, removes and upgrades project components through the component manager and raises
	/// ProjectComponentAdded, Removed or Changed with whatever that manager returns.
	/// </summary>
	internal class ProjectComponentManager : IProjectComponentManager
	{
		private readonly IProjectHandle _projectHandle;
		private readonly IComponentManager _componentManager;
		private readonly IPackDeviceProvider _packDeviceProvider;
		private readonly IStatusReportService _statusService;
		private readonly IRepoComponentHandler _repoComponentHandler;

		public ProjectComponentManager(IProjectHandle handle)
			: this(handle, PackServiceFactory.Instance.PackDeviceProvider, LocalComponentManagerFactory.CreateRepoComponentHandler(PackServiceFactory.Instance.ComponentServiceProvider), ATServiceProvider.StatusService)
		{
			// Both handle-based constructors store _projectHandle; instances built from an
			// IComponentManager alone leave it null, and
			// DeviceComponentsPresentInProject then fails.
			_projectHandle = handle;
		}

		public ProjectComponentManager(IProjectHandle handle, IPackDeviceProvider packDeviceProvider, IRepoComponentHandler repoComponentHandler, IStatusReportService statusService)
			: this(new ComponentManager(handle, repoComponentHandler), packDeviceProvider, repoComponentHandler, statusService)
		{
			_projectHandle = handle;
		}

		/// <summary>
		/// Every dependency is stored as given with no null checks, so a null argument only fails
		/// at the first call that uses it.
		/// </summary>
		public ProjectComponentManager(IComponentManager componentManager, IPackDeviceProvider packDeviceProvider, IRepoComponentHandler repoComponentProvider, IStatusReportService statusService)
		{
			_componentManager = componentManager;
			_packDeviceProvider = packDeviceProvider;
			_statusService = statusService;
			_repoComponentHandler = repoComponentProvider;
		}

		#region IComponentManager Implementation

		#region Public Api Calls
		/// <summary>
		/// This function is used to add device specific components (dl&i,system,extension...) to a project
		/// </summary>
		/// <param name="componentAttributeInfo"> parameter which collects the information related to device_name, provider name,output artifect type,tool chain type,language type,software model </param>
		/// <param name="settings"> parameter which collects setting related to ensuring dependencies,updating cmsis if required and component upgrade</param>
		public void AddDeviceComponents(ComponentAttributeInfo componentAttributeInfo, ComponentActionSetting settings)
		{
			try
			{
				// ToList is called before AddComponents, so a PackException from
				// GetComponentAttributes (no pack, unknown output type) is raised before anything
				// is added.
				IEnumerable<IProjectComponent> addedComponents = _componentManager.AddComponents(GetComponentAttributes(componentAttributeInfo).ToList(), settings);
				OnProjectComponentAdded(addedComponents);
			}
			catch (PackException e)
			{
				// This reports through the global ATServiceProvider.StatusService rather than the
				// injected _statusService, so a substituted status service never sees this
				// message.
				ATServiceProvider.StatusService.ReportInformation("Error adding the required components to project. Exception: " + e.ToString());
				// PackException is rethrown unchanged so callers can catch it by type; any other
				// failure reaches the caller wrapped in a plain Exception.
				throw;
			}
			catch (Exception e)
			{
				ATServiceProvider.StatusService.ReportInformation("Error adding the required components to project. Exception: " + e.ToString());
				if (e.InnerException != null)
				{
					ATServiceProvider.StatusService.ReportInformation("Inner Exception: " + e.InnerException.ToString());
				}
				// Wrapping keeps the message and the original as InnerException but loses the
				// exception type, so callers cannot catch specific failures from here.
				throw new Exception(e.Message, e);
			}
		}
		/// <summary>
		/// This function is used to remove device specific components (dl&i,system,extension...) from a project
		/// </summary>
		/// <param name="componentAttributeInfo"> parameter which collects the information related to device_name, provider name,output artifect type,tool chain type,language type,software model </param>
		/// <param name="settings"> parameter which collects setting related to ensuring dependencies,updating cmsis if required and component upgrade</param>
		public void RemoveDeviceComponents(ComponentAttributeInfo componentAttributeInfo, ComponentActionSetting settings)
		{
			try
			{
				// componentAttributeInfo is not used to select the components; it only supplies
				// the device name for the warning.
				IEnumerable<IProjectComponent> removedComponents = _componentManager.RemoveDeviceComponents(settings);
				OnProjectComponentRemoved(removedComponents);
			}
			catch (Exception exception)
			{
				// Failures are reported as a warning and swallowed, so the caller cannot tell a
				// partial removal from a complete one, and no removed event is raised.
				_statusService.ReportWarning("Unable to remove all the information related to components added for " + componentAttributeInfo.DeviceName + " " + exception.Message);
			}
		}
		/// <summary>
		/// This function is used to get the list of IProjectComponents based on the device selected for the project
		/// </summary>
		public IEnumerable<IProjectComponent> DeviceComponentsPresentInProject
		{
		    get
			{
				IEnumerable<TeltarexPackManagerWrapper.ComponentQuery> deviceSpecificQueries;
				var deviceName = _projectHandle.DeviceName;
				// The output type, language, toolchain and software model are read back from
				// project properties, so the result depends on how the project currently stores
				// them.
				var info = ConstructComponentAttributeInfo(deviceName);

				try
				{
					deviceSpecificQueries = GetComponentAttributes(info);
				}
				catch (PackException)
				{
					//If there is no pack installed then throw exception
					throw new DeviceNotFoundException("Could not remove components of " + deviceName + " from project.");
				}

				return _componentManager.GetProjectComponentsMatchesWith(deviceSpecificQueries);
			}
		}
		/// <summary>
		/// GetDeviceHeaders method fetches all the header files listed in device:components xml
		/// </summary>
		public IList<string> GetDeviceHeaders(ComponentAttributeInfo componentAttributeInfo)
		{
			IEnumerable<TeltarexPackManagerWrapper.ComponentQuery> deviceSpecificQueries = GetComponentAttributes(componentAttributeInfo);
			var headerList = new List<string>();

			// Only the first query is resolved; with no queries FirstOrDefault passes null to
			// GetComponent.
			IComponent component = _repoComponentHandler.GetComponent(deviceSpecificQueries.FirstOrDefault());
			if (component != null && component.Status == ResolutionStatus.ePackFound)
			{
				var files = _repoComponentHandler.GetFilesIncludingDependentComponents(component);
				files.ForEach(file =>
				{
					// The category match is exact and case-sensitive, so only the lowercase
					// "header" is collected.
					if (file.Category.Equals("header"))
					{
						headerList.Add(file.AbsolutePath);
					}
				});
			}
			return headerList;
		}
		/// <summary>
		/// IsComponentUpgradeRequired method returns true if required components present in the project are of older version
		/// </summary>
		public bool IsComponentUpgradeRequired()
		{
			return _componentManager.IsComponentUpdateRequiredForAddedComponents();
		}
		/// <summary>
		/// AddComponents method adds all the components specified in the ComponentQueries to the Project
		/// </summary>
		public void AddComponents(IEnumerable<global::ObvaFen.Services.Pack.ComponentQuery> queries, ComponentActionSetting settings)
		{
			// Null or empty input returns without raising ProjectComponentAdded, so listeners only
			// hear of real calls.
			if (queries == null || !queries.Any())
			{
				return;
			}
			var atQueries = PackManagerConverter.ConvertComponentQueries(queries);
			var addedComponents = _componentManager.AddComponents(atQueries, settings);
			OnProjectComponentAdded(addedComponents);
		}
		/// <summary>
		/// RemoveComponents method removes all the components specified in the ComponentQueries from the Project
		/// </summary>
		public void RemoveComponents(IEnumerable<global::ObvaFen.Services.Pack.ComponentQuery> queries, ComponentActionSetting settings)
		{
			if (queries == null || !queries.Any())
			{
				return;
			}
			var atQueries = PackManagerConverter.ConvertComponentQueries(queries);
			var removedComponents = _componentManager.RemoveComponents(atQueries, settings);
			OnProjectComponentRemoved(removedComponents);
		}
		/// <summary>
		/// AddComponent method adds a particular component specified in the ComponentQuery to the Project
		/// </summary>
		public void AddComponent(global::ObvaFen.Services.Pack.ComponentQuery query, ComponentActionSetting settings)
		{
			if (query == null)
			{
				return;
			}
			var atQuery = PackManagerConverter.ConvertComponentQuery(query);
			var addedComponent = _componentManager.AddComponent(atQuery, settings);
			// The single result is wrapped in a list so listeners always receive a collection,
			// even when it holds one item.
			OnProjectComponentAdded(new List<IProjectComponent> { addedComponent });
		}
		/// <summary>
		/// RemoveComponent method removes a particular component specified in the ComponentQuery from the Project
		/// </summary>
		public void RemoveComponent(global::ObvaFen.Services.Pack.ComponentQuery query, ComponentActionSetting settings)
		{
			if (query == null)
			{
				return;
			}
			var atQuery = PackManagerConverter.ConvertComponentQuery(query);
			var removedComponent = _componentManager.RemoveComponent(atQuery, settings);
			OnProjectComponentRemoved(new List<IProjectComponent> { removedComponent });
		}
		/// <summary>
		/// IsComponentAlreadyAddedInTheProject method checks whether the component specified in componentquery Is Present 
		/// in the project
		/// </summary>
		public bool IsComponentAlreadyAddedInTheProject(global::ObvaFen.Services.Pack.ComponentQuery query)
		{
			// A null query gives false without calling the component manager.
			return query != null && _componentManager.IsComponentAlreadyAddedInTheProject(PackManagerConverter.ConvertComponentQuery(query));
		}
		/// <summary>
		/// UpgradeAllComponents method upgrades all the components present in the project
		/// </summary>
		public void UpgradeAllComponents(ComponentActionSetting settings)
		{
			var updateComponents = _componentManager.UpdateAllComponents(settings);
			OnProjectComponentChanged(updateComponents);
		}

		public IEnumerable<ComponentContext> GetVersions(IProjectComponent projectComponent)
		{
			return _componentManager.GetVersions(projectComponent);
		}

		public void UpdateComponentToSpecificVersion(IProjectComponent availableComponent,
			ComponentContext componentContext, ComponentActionSetting settings)
		{
			var updateComponent = _componentManager.UpdateComponent(availableComponent, componentContext, settings);
			OnProjectComponentChanged(new List<IProjectComponent> { updateComponent });
		}

		/// <summary>
		/// updates component version mode as either latestmajor,latestminor or fixed
		/// </summary>
		public void UpdateComponentVersionMode(IProjectComponent projectComponent, ComponentActionSetting settings, VersionMode versionMode)
		{
			var updatedComponent = _componentManager.UpdateComponentVersionMode(projectComponent,settings, versionMode);
			OnProjectComponentChanged(new List<IProjectComponent> { updatedComponent });
		}
		/// <summary>
		/// UpgradeNeededComponents method returns a Collection of ProjectComponents based on UpdateState of the ProjectComponent
		/// </summary>
		public IEnumerable<IProjectComponent> UpgradeNeededComponents
		{
		    get { return _componentManager.GetComponentsWhichNeedToBeUpdated(); }
		}
		/// <summary>
		/// ProjectComponentsPresentInProject method returns a Collection of all projectcompoents
		/// </summary>
		public IEnumerable<IProjectComponent> ProjectComponentsPresentInProject
		{
		    get { return _componentManager.GetProjectComponentsPresentInProject(); }
		}

	    /// <summary>
		/// ProjectComponents method returns a Collection of all Project Components
		/// </summary>
		public IEnumerable<IProjectComponent> ProjectComponents
		{
		    get { return _componentManager.GetProjectComponents(); }
		}

		#endregion

		#region Notification Events
		public event EventHandler<ProjectComponentChangedEventArgs> ProjectComponentAdded;
		public event EventHandler<ProjectComponentChangedEventArgs> ProjectComponentRemoved;
		public event EventHandler<ProjectComponentChangedEventArgs> ProjectComponentChanged;
		#endregion


		#region Internal Methods
		/// <summary>
		/// This Method update all projectcomponents to user specified version 
		/// </summary>
		public void UpdateComponentsToSpecificVersion(IEnumerable<ComponentContext> componentContextList, ComponentActionSetting setting)
		{
			IEnumerable<IProjectComponent> updateComponents = new List<IProjectComponent>();
			// An empty or null list means no version was chosen, and every component is updated to
			// its highest version.
			if (componentContextList != null && componentContextList.Count() > 0)
			{
				updateComponents = _componentManager.UpdateAllComponents(componentContextList, setting);
			}
			else //No specific version is selected by user so interpret as update to highest version 
			{
				updateComponents = _componentManager.UpdateAllComponents(setting);
			}
			// The event is raised for either branch, even when nothing was updated.
			OnProjectComponentChanged(updateComponents);
		}

		public string ComponentInfoPersistentPath
		{
			get { return _componentManager.ComponentInfoPersistentPath; }
		}
		#endregion
		#endregion

		#region Private Methods
		/// <summary>
		/// Fires an event that new Components were added to the project
		/// </summary>
		private void OnProjectComponentAdded(IEnumerable<IProjectComponent> addedComponents)
		{
			// The null check and the call read the field twice; a handler detached between them
			// from another thread could make the call hit null.
			if (ProjectComponentAdded != null)
			{
				ProjectComponentAdded(this, new ProjectComponentChangedEventArgs(addedComponents));
			}
		}

		/// <summary>
		/// Fires an event that Components were modified
		/// </summary>
		private void OnProjectComponentChanged(IEnumerable<IProjectComponent> changedComponents)
		{
			if (ProjectComponentChanged != null)
			{
				ProjectComponentChanged(this, new ProjectComponentChangedEventArgs(changedComponents));
			}
		}

		/// <summary>
		/// Fires an event that Components from the project have been removed
		/// </summary>
		private void OnProjectComponentRemoved(IEnumerable<IProjectComponent> removedComponents)
		{
			if (ProjectComponentRemoved != null)
			{
				ProjectComponentRemoved(this, new ProjectComponentChangedEventArgs(removedComponents));
			}
		}
		/// <summary>
		/// This method returns the toollist of the device containing all the dependent projects
		/// </summary>
		private IEnumerable<AtComponentAttribute> GetDependentComponents(string deviceName, Language languageType)
		{
			//since there is no informationabout version in projectfile.cproj version is taken as latest pack version
			TeltarexPackManagerWrapper.IDevice device = _packDeviceProvider.getDeviceFromLatestPackVersion(deviceName);
			if(device==null)
				return Enumerable.Empty<AtComponentAttribute>();
		   string langSpecificProjectIdentifier = GetLanguageTypeAsString(languageType);
			// The match against the barebone project name ignores case, so the strings from
			// GetLanguageTypeAsString need only match the pack's names apart from case.
			var atProject = device.GetAtProjectList().FirstOrDefault(it => it.Name.Equals(langSpecificProjectIdentifier, StringComparison.OrdinalIgnoreCase));
			if (atProject == null)
				return Enumerable.Empty<AtComponentAttribute>();
			var dependents = atProject.ComponentList;

			return dependents;
		}
		/// <summary>
		/// This method returns the list of Component Attributes starting from Device:Component in the xml
		/// </summary>
		private IEnumerable<TeltarexPackManagerWrapper.ComponentQuery> GetComponentAttributes(ComponentAttributeInfo componentAttributeInfo)
		{
			PackServiceUtility util = new PackServiceUtility();
			var componentQueryList = GetDependentComponents(componentAttributeInfo.DeviceName, componentAttributeInfo.LanguageType).Select(util.Convert).ToList();

			foreach (var res in componentQueryList)
			{
				res.Bind(QueryAttribute.ToolChain, componentAttributeInfo.ToolchainType);
				res.Bind(QueryAttribute.DeviceName, componentAttributeInfo.DeviceName);
				// Any device name containing "PIC" (case-sensitive) is also bound to this fixed
				// provider value.
				if(componentAttributeInfo.DeviceName.Contains("PIC"))
					res.Bind(QueryAttribute.ProviderName, "Norvador:142");
				// Throws ComponentNotFoundException when the output type is neither Executable nor
				// Library.
				res.Bind(QueryAttribute.OutputType, GetOutputTypeAsString(componentAttributeInfo.OutputArtifactType));
				res.Bind(QueryAttribute.SoftwareModel, componentAttributeInfo.SoftwareModel);
			}
			return componentQueryList;
		}
		/// <summary>
		///This Method returns if a project is a library project or Executeable
		/// </summary>
		private string GetOutputTypeAsString(BuildOutputArtifactType outputType)
		{
			switch (outputType)
			{
				case BuildOutputArtifactType.Executable:
					return "exe";
				case BuildOutputArtifactType.StaticLibrary:
					return "lib";
				default:
					// Unknown output types fail here rather than producing an unfiltered query.
					throw new ComponentNotFoundException("Unknown BuildOutputArtifactType");
			}
		}
		/// <summary>
		/// This Method returns the language of a project is C,CPP,AVRASM or BareBone
		/// </summary>
		private string GetLanguageTypeAsString(Language language)
		{
			switch (language)
			{
				case Language.C:
					return "Barebone C Project";
				case Language.CPP:
					return "Barebone Cpp Project";
				case Language.ASSEMBLY:
					return "Barebone AVRASM project";
				default:
					// Languages outside C, Cpp and AVRASM fall back to this name; it is used as a
					// project name lookup and yields no components unless the pack has an entry
					// with that name.
					return "barebone";
			}
		}
		/// <summary>
		/// ConstructComponentAttributeInfo constructs the ComponentAttributeInfo properties needed to filter out the components from a device
		/// </summary>
		private ComponentAttributeInfo ConstructComponentAttributeInfo(string deviceName)
		{
			BuildOutputArtifactType artifactType = new BuildOutputArtifactType();
			// When parsing fails, TryParse leaves the enum at its default value, so a missing or
			// unknown "Output" property is read silently as the first enum value.
			Enum.TryParse<BuildOutputArtifactType>(_projectHandle.GetProperty("Output"), true, out artifactType);

			Language language = new Language();
			Enum.TryParse<Language>(_projectHandle.GetProperty("Language"), true, out language);

			var toolchain = ProjectHelper.GetCurrentToolchainType(_projectHandle);

			string softwareModel = _projectHandle.GetProperty("SoftwareModel");
			return new ComponentAttributeInfo(deviceName, toolchain, artifactType, language, softwareModel);
		}

        public void UpdateComponentPackInfo(ComponentActionSetting setting)
        {
            var updatedComponents = _componentManager.UpdatePackInfo(setting);
            OnProjectComponentChanged(updatedComponents);
        }

	    public void RenameComponentInfoFilePath()
	    {
            _componentManager.UpdateComponentInfoFilePath();
	    }



		#endregion
	}
}
