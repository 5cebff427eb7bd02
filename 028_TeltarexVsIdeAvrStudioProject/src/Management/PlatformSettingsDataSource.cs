/*
 * Keeps a project's target device and debug tool settings and maps them to project properties.
 * DeviceName caches the 'avrdevice' property; setting it writes the property, marks the active
 * configuration for recompile, revalidates the tool settings and raises DeviceNameChanged.
 * ToolInstanceInfo is built lazily from the 'avrtool' property and the dictionary stored under
 * that tool's name. It is then overlaid with the generic project properties, device fixes, memory
 * modules and memory ranges. Assigning it saves it back: the generic properties become plain
 * project properties, and the rest is stored as a per-tool object.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;

using Microsoft.VisualStudio.Shell.Interop;
using Teltarex.VsIde.AvrStudio.Project.Management.GdbSelection;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Utils;
using ObvaFen.Services.Device;
using Microsoft.VisualStudio.OLE.Interop;
using ObvaFen.Services;
using ObvaFen.Services.Tool;
using Teltarex.VsIde.AvrStudio.Debugging.Programming;
using System.Diagnostics.CodeAnalysis;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
	public class PlatformSettingsDataSource
	{
        #region Settings
		/// <summary>
		/// Properties shared by all tools. They live as separate project properties and are removed
		/// from the per-tool dictionary before it is saved.
		/// </summary>
		public static string[] genericProps = { "KeepTimersRunning", "OverrideVtor", "CacheFlash", "ProgFlashFromRam", "RamSnippetAddress", 
                                                "UncachedRange", "preserveEEPROM", "OverrideVtorValue", "BootSegment", "ResetRule", "eraseonlaunchrule", "EraseKey" };

        /// <summary>
        /// Paired with genericProps by index, so both arrays must keep the same length and order;
        /// e.g. index 8 pairs BootSegment with '2'.
        /// </summary>
        public static string[] genericPropsDefaults = { "true",
                                                          "false", 
                                                          "true", 
                                                          "true", 
                                                          "", 
                                                          "", 
                                                          "true", 
                                                          "", 
                                                          "2", // BootSize
                                                          "0", //reset rule
                                                          "0", //EraseOnLaunch
                                                          "",  //ERASEKEY                                              
                                                      };
        #endregion

        #region Properties
		private readonly AvrProjectNode projectNode;
        
		public event EventHandler<DeviceNameChangedEventArgs> DeviceNameChanged;

        /// <summary>
        /// Cache behind DeviceName. Writing the field directly skips the project update and the
        /// change event.
        /// </summary>
        public string deviceName;
		public virtual string DeviceName
		{
            
			get
			{
                // An empty cache is reloaded on every read, so a project without 'avrdevice' is
                // queried each time.
                if (string.IsNullOrEmpty(deviceName))
                {
                    deviceName = projectNode.GetProjectProperty("avrdevice");
                }

				return deviceName;
			}

			set
			{
				deviceName = value;

				//change device in properties
				projectNode.SetProjectProperty("avrdevice", value);
                // Marks the active configuration for forced recompilation. A missing active
                // configuration or properties object leaves this step out.
                var config = new ConfigurationManager(projectNode);
                AvrProjectConfigProperties activeConfig = config.GetActiveConfigProperties();

                if (activeConfig != null)
                {
                    string configName = activeConfig.Name;
                    AvrProjectConfig conf = projectNode.ConfigProvider.GetConfig(configName);
                    if ((conf != null)
                        && (conf.Properties != null)
                        && (!conf.Properties.ForceRecompile))
                    {
                        conf.Properties.ForceRecompile = true;
                    }

                }

                // Only an already loaded tool instance is revalidated; the lazy getter is not
                // triggered here.
                if (toolInstanceInfo != null)
                {
                    toolInstanceInfo.validateDeviceParams(deviceName);
                }

                // Raised last, after the project and tool settings reflect the new device.
                this.RaiseDeviceNameChanged(value);

			}
		}

	    /// <summary>
	    /// Persists a tool instance unless it matches what is stored. An empty tool type just
	    /// writes it to 'avrtool'. Otherwise 'avrtool' gets the type, generic properties become
	    /// project properties, and the remaining dictionary is stored under the type name.
	    /// </summary>
	    private void SaveInstanceInfo(ToolInstanceInfo value)
		{
            Dictionary<string, Object> dict = value.getDictCopy();
            
            string toolType = value.getToolType();
            string chosenTool = projectNode.GetProjectProperty("avrtool");
            if (!string.IsNullOrEmpty(toolType))
            {
                // The stored dictionary is compared only when the type equals 'avrtool', ignoring
                // case. An unchanged instance returns early and skips SaveProjectProperties.
                if (string.Compare(toolType, chosenTool, true) == 0)
                {
                    Dictionary<string, Object> oldDict = projectNode.GetProjectObject(toolType) as Dictionary<string, Object>;
                    if ((oldDict != null) && (EqualByValue(dict, oldDict)))
                    {
                        return;
                    }
                }

                // a project property to be used by add-in and other tools
                projectNode.SetProjectProperty("avrtool", toolType);

                // set generic properties in project
                dict.ForEach(kv =>
                {
                    if (genericProps.Contains(kv.Key))
                    {
                        // Values that are not strings become null through the as cast.
                        projectNode.SetProjectProperty(kv.Key, kv.Value as string);
                    }
                });

                foreach (string p in genericProps)
                {
                    // Removed only after being written, so the stored per-tool object never holds
                    // a generic property.
                    dict.Remove(p);
                }
                // we will usually keep a copy in our own format to ease read later
                projectNode.SetProjectObject(toolType, dict);
            }
            else
            {
                projectNode.SetProjectProperty("avrtool", toolType);
            }
            projectNode.SaveProjectProperties();
		}

        /// <summary>
        /// Compares nested dictionaries key by key and everything else by ToString, so true and
        /// 'True' are equal. Only keys of the first dictionary are checked, so a second dictionary
        /// with extra keys still compares equal.
        /// </summary>
        private  bool EqualByValue(object oa, object ob)
        {
            Dictionary<string, Object> da = oa as Dictionary<string, Object>;
            if (da != null)
            {
                Dictionary<string, Object> db = ob as Dictionary<string, Object>;
                if (db == null)
                {
                    return false;
                }
                foreach (var p in da)
                {
                    if (!db.ContainsKey(p.Key))
                    {
                        return false;
                    }
                    Object o = db[p.Key];
                    if (!EqualByValue(p.Value, o))
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return (oa.ToString().Equals(ob.ToString()));
            }
        }
        /// <summary>
        /// Here we set properties that must be in the project file but are missing, usually because the project is created with
        /// previous version of project platform - properties get there after debug with new platform.
        /// It's better this way than against properties to load or restore defaults if missing.
        /// </summary>
        private void setProjectPropertiesDefaultsIfMissing()
        {
            // Writes the default for each generic property the project lacks. Devices whose name
            // ends in '_1' get BootSegment '0' and eraseonlaunchrule '2' instead of '2' and '0'.
            for (int i = 0; i < genericProps.Length; ++i)
            {
                if (genericPropsDefaults[i] != null)
                {
                    if (projectNode.GetProjectProperty(genericProps[i]) == null)
                    {
                        string v = genericPropsDefaults[i];
                        if (DeviceName.EndsWith("_1"))
                        {
                            if (genericProps[i] == "BootSegment")
                            {
                                v = "0";
                            }
                            else if (genericProps[i] == "eraseonlaunchrule")
                            {
                                v = "2"; //ModifyState.Update
                            }
                        }
                        projectNode.SetProjectProperty(genericProps[i], v);
                    }
                }
            }
        }

        // it is possible to set avrtool into project file and
        // this way make it default tool

        ToolInstanceInfo toolInstanceInfo;

        /// <summary>
        /// Built once and cached; later reads return the same object until the setter replaces it.
        /// </summary>
        public virtual ToolInstanceInfo ToolInstanceInfo
        {
            get
            {
                if (toolInstanceInfo != null)
                {
                    return toolInstanceInfo;
                }

                try
                {
                    // Tool choice order: the dictionary saved under the 'avrtool' name, else a
                    // default instance for the backend tool of that type (case-insensitive), else
                    // default properties. Without 'avrtool' the defaults are used.
                    string chosentool = projectNode.GetProjectProperty("avrtool");
                    ToolInstanceInfo ti = null;
                    if (!string.IsNullOrEmpty(chosentool))
                    {
                        Object oldProps = projectNode.GetProjectObject(chosentool);
                        Dictionary<string, Object> dict = oldProps as Dictionary<string, Object>;
                        if (dict != null)
                        {
                            // The type is taken from 'avrtool' and overrides any ToolType entry
                            // already in the stored dictionary.
                            dict["ToolType"] = chosentool;
                            ti = new ToolInstanceInfo(dict);
                        }
                        else
                        {
                            var _targetBackendService = ATServiceProvider.GetService<STargetService, ITargetService>();
                            // Without the target service ti stays null and the cache stays empty,
                            // so the next read tries again.
                            if (_targetBackendService != null)
                            {
                                var tool = _targetBackendService.GetTools().Find(t => t.ToolInfo.Type.ToLower() == chosentool.ToLower());
                                if (tool != null)
                                {
                                    ti = ToolInstanceInfo.CreateDefaultToolInstance(tool,  DeviceName);
                                }
                                else
                                {
                                    ti = new ToolInstanceInfo(ToolInstanceInfo.CreateDefaultProperties());
                                }
                            }
                        }
                    }
                    else
                    {
                        ti = new ToolInstanceInfo(ToolInstanceInfo.CreateDefaultProperties());

                    }
                    setNewToolInstance(ti);
                }
                catch (Exception)
                {
                }
				// Exceptions are swallowed. Because setNewToolInstance assigns the field before
				// loading modules and memory ranges, a failure there still returns that partly
				// filled instance.
				return toolInstanceInfo;
			}


			set
			{
                // The project's generic property values are copied into value before saving, so
                // values already in the project replace those passed in.
                setNewToolInstance(value);
				if (value != null)
				{ 
				    SaveInstanceInfo(value);
                }
			}
		}

        /// <summary>
        /// Caches ti and overlays project data onto it in order: generic properties, device
        /// parameter validation, 'AdditionalModules' XML as Modules, then the 'MemoryRangesFile'
        /// contents as MemoryRanges.
        /// </summary>
        private void setNewToolInstance(ToolInstanceInfo ti)
        {
            toolInstanceInfo = ti;
            if (toolInstanceInfo != null)
            {
                genericProps.ForEach(kv => 
                {
                    string v = projectNode.GetProjectProperty(kv, false);
                    if(v!= null)
                    {
                        toolInstanceInfo.SetPropertyAsString(kv, v);
                    }
				});

                toolInstanceInfo.validateDeviceParams(DeviceName); // fixes various parameters with devices that require it...

                string toolModules = projectNode.GetProjectProperty("AdditionalModules", false);
                if (!string.IsNullOrWhiteSpace(toolModules))
                {
                    MemoryModules mm = new MemoryModules(null).FromXmlString(toolModules) as MemoryModules;
                    toolInstanceInfo.SetProperty("Modules", mm.ToPropertyList());
                }
				{ 
					string mrsFile = projectNode.GetProjectProperty("MemoryRangesFile", false);

					// This is the last step, so returning on a missing ranges file skips nothing
					// else.
					if (mrsFile == null)
					{
						return;
					}

					MemoryRanges memoryRanges = new MemoryRanges();

					memoryRanges.FromFile(mrsFile);

					toolInstanceInfo.SetProperty("MemoryRanges", memoryRanges.ToPropertyList());
				}
            }
        }
        #endregion Properties

		#region Constructor.

		public PlatformSettingsDataSource(AvrProjectNode projectNode, IToolInfoService toolInfoService)
		{
			this.projectNode = projectNode;
			ToolInfoService = toolInfoService;
            // Runs at construction and reads DeviceName, which loads 'avrdevice' from the project.
            setProjectPropertiesDefaultsIfMissing();
		}

		#endregion

		/// <summary>
		/// Resets the tool to its default value (= NONE).
		/// </summary>
		public void ResetToolInfo()
		{
			// Goes through the setter, so the empty ToolType is saved and SaveInstanceInfo only
			// writes it to 'avrtool'.
			ToolInstanceInfo = new ToolInstanceInfo(new Dictionary<string, object>() { { "ToolType", "" }, { "ToolName", "None" }, { "ToolNumber", "" } });
		}

		#region Properties from Computations

		public virtual string ToolName
		{
			get
			{
				string toolName = "None";

				// Reading ToolInstanceInfo may build and cache the instance from the project.
				if (ToolInstanceInfo != null)
				{
					toolName = ToolInstanceInfo.getToolName();
				}

				return toolName;
			}
		}

		public virtual string ToolSerial
		{
			get
			{
				string toolSerial = "";

				if (ToolInstanceInfo != null)
				{
					toolSerial = ToolInstanceInfo.getToolSerial();
				}

				return toolSerial;
			}
		}

		public virtual string DeviceSeries
		{
			get
			{
				return GetCurrentProjectDeviceSeries();
			}
		}

		public bool HasTool
		{
			get
			{
				return ((ToolInstanceInfo != null) && !string.IsNullOrEmpty(ToolInstanceInfo.getToolType()));
			}
        }

        #endregion

        #region MigrationHack

        private IToolInfoService ToolInfoService { get; set; }

        /// <summary>
        /// Always returns an empty string and ignores assigned values.
        /// </summary>
        public string IntefaceName
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        private string GetCurrentProjectDeviceSeries()
        {
            // Reads 'avrdevice' directly rather than the cached DeviceName. The settings page
            // lookup wins, and 'avrdeviceseries' is used only when it gives nothing.
            var customDeviceName = projectNode.GetProjectProperty("avrdevice");
            var series = AvrDeviceSettingsPage.GetDeviceSeries(customDeviceName);

            if (string.IsNullOrEmpty(series))
            {
                series = projectNode.GetProjectProperty("avrdeviceseries");
            }

            return series;
        }
        #endregion

        private void RaiseDeviceNameChanged(string deviceName)
        {
            if (DeviceNameChanged != null)
            {
                DeviceNameChanged(this, new DeviceNameChangedEventArgs(deviceName));
            }
        }
    }


    public class DeviceNameChangedEventArgs : EventArgs
    {
        public string NewDeviceName { get; private set; }

        public DeviceNameChangedEventArgs(string newDeviceName)
        {
            this.NewDeviceName = newDeviceName;
        }
    }
}
