using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ObvaFen;
using ObvaFen.Library.Tool;
using ObvaFen.Services;
using ObvaFen.Services.Pack;
using ObvaFen.Services.Tool;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.AvrStudio.Services.ToolService
{
	using ToolTypeMappings = Dictionary<string, ToolInfoService.ToolTypeMapping>;
	using ToolDeviceMappings = Dictionary<string, SortedSet<string>>;

	/// <summary>
	/// Service for looking up tool descriptions and tool-to-device mappings. Everything is filled
	/// once by a background thread that the constructor starts.
	/// </summary>
	public class ToolInfoService : IToolInfoService, SToolService
	{

		internal struct ToolTypeMapping
		{
			public ToolTypeMapping(string name, string type)
			{
				Name = name;
				Type = type;
			}

			public string Name;
			public string Type;
		};

		private IToolServiceOptions m_options;
		
		private static readonly object s_syncObject = new object();
		private readonly List<ToolInfo> m_tools;
		private readonly WindowsFormElements m_guiElements;
		private readonly ToolDeviceMappings m_toolDevicesMappings;
		private readonly ToolTypeMappings m_toolDirNameMappings;

		private readonly Thread m_loaderThread;
		private static ToolInfoService s_theInfoService;
		private static readonly object s_syncToolsLoad = new object();
		private bool initialized;

		#region State Initialization
		/// <summary>
		/// Runs on the loader thread. The lock and flag make the load happen at most once. Lookups
		/// that take s_syncToolsLoad wait while the load holds it. A failure leaves initialized
		/// false and is only reported.
		/// </summary>
		private void LazyToolUpdate()
		{
			lock (s_syncToolsLoad)
			{
				if (initialized)
				{
					return;
				}

				try
				{
					// The tool list must be filled before images are assigned, since images are
					// keyed by tool name.
					PopulateToolListsFrmStudio();
					UpdateToolImages();

					initialized = true;
				}
				catch (Exception e)
				{
					ATServiceProvider.StatusService.ReportStatus(new Status(41000, StatusSeverity.Error, "Error while loading the tools information.", e));
				}
			}
		}

		/// <summary>
		/// Updates all the tool list populating the tool 
		/// and their supported devices
		/// </summary>
		private void PopulateToolListsFrmStudio()
		{
			var toolInfoFiles = GetToolDescriptionFiles(GetToolDir());
			PopulateToolList(toolInfoFiles);
			PopulateSupportedDevicesForTools();
		}

		/// <summary>
		/// Populates the Tool List
		/// </summary>
		/// <param name="toolInfoFiles">Info Files from packs.</param>
		private void PopulateToolList(IEnumerable<FileInfo> toolInfoFiles)
		{
			if (toolInfoFiles != null)
			{
				object lockobj = new object();
				// Files are parsed in parallel. The shared lock serializes writes because neither
				// List nor Dictionary accepts concurrent writers.
				toolInfoFiles.AsParallel().ForEach(
					file =>
						{
							var toolInfo = new ToolInfo(file);
							if (toolInfo.IsValid)
							{
								var directoryname = file.Directory.Name;
								lock (lockobj)
								{
									// Add throws on a repeated directory name. Keys compare
									// ignoring case.
									m_toolDirNameMappings.Add(directoryname, new ToolTypeMapping(toolInfo.Name, toolInfo.Type));
									m_tools.Add(toolInfo);
								}

								ATServiceProvider.StatusService.ReportStatus(new Status(41000, StatusSeverity.Information, "Added ToolInfo: " + toolInfo.Name));
							}
						});
			}
		}

		private void UpdateToolImages()
		{
			// Load the all the tools image ( even if they are not visible in UI )
			foreach (var tool in m_tools)
			{
				if (tool.ToolImage != null)
				{
					// Images are keyed by the lower-cased tool name. IndexOfKey gives -1 if the
					// key is not present.
					SetToolImage(tool.ToolImage, tool.Name.ToLower());

					tool.ImageListIndex = GetToolImageList().Images.IndexOfKey(tool.Name.ToLower());
				}
			}
		}

		/// <summary>
		/// Gets all the Tool Description files from 
		/// the packs or if you over ride with option the TDF source location
		/// </summary>
		/// <param name="toolDir">Tool Directory</param>
		/// <returns>An IEnumerable file info collection</returns>
		private IEnumerable<FileInfo> GetToolDescriptionFiles(string toolDir)
		{
			var toolDirInfo = new DirectoryInfo(toolDir);
			var filesinfo = new List<FileInfo>();

			// Only *.xml files one level down are read, so files placed directly in the tool
			// folder are ignored. A missing folder yields an empty list.
			if (toolDirInfo.Exists)
			{
				// Iterate over the subdirectories of the tool folder
				foreach (DirectoryInfo subdir in toolDirInfo.GetDirectories())
				{
					if (subdir.Exists)
					{
						filesinfo.AddRange(subdir.GetFiles("*.xml"));
					}
				}
			}
			else
			{
				ATServiceProvider.StatusService.ReportStatus(new Status(41000, StatusSeverity.Error, "Did not find tool description files directory"));
			}

			return filesinfo;
		}


		/// <summary>
		/// Gets the tool dir to pick the files from
		/// </summary>
		/// <returns>A tool directory to pick tool info files from.</returns>
		private string GetToolDir()
		{
			string toolLocation = string.Empty;
			// Precedence is the options path, then the shortcut target, then the installation
			// "tools" directory. An empty or null entry falls through to the next.
			if (m_options != null)
			{
			   toolLocation = m_options.ToolLibraryPath;
			}

			// Using the shortcut to set the source location for tool info files
			if (string.IsNullOrEmpty(toolLocation))
			{
				var shortcutSourceLocation = GetToolsDirFromShortcut();
				if (string.IsNullOrEmpty(shortcutSourceLocation))
				{
					toolLocation = Installation.GetDirectoryFor("tools");
				}
				else
				{
					toolLocation = shortcutSourceLocation;
				}
			}

			return toolLocation;
		}


		/// <summary>
		/// Gets the Tools directory that is saved 
		/// in the shortcut file
		/// </summary>
		/// <returns>Tools directory path</returns>
		private string GetToolsDirFromShortcut()
		{
			return ShortcutFileReader.GetToolsFolder(@"tools - Shortcut.lnk"); //Filename may not be localized. If it is localized the ShortcutFileReader fails and we fall back to the default installation directory
		}


		/// <summary>
		///  Populates the supported devices for the tools 
		/// </summary>
		private void PopulateSupportedDevicesForTools()
		{
			// The lock is already held when this runs from LazyToolUpdate; Monitor locks are
			// re-entrant. If the pack service is absent, no device mappings are built, yet the
			// load still counts as done.
			lock (s_syncToolsLoad)
			{
				// Return if the service is not registered by the time this is required
				if (ATServiceProvider.PackService == null || ATServiceProvider.PackService.DeviceManager == null)
				{
					return;
				}

				// For each device, loop through the supported tools key and mark this device as supported
				foreach (var device in ATServiceProvider.PackService.DeviceManager.Devices)
				{
					foreach (var tool in device.SupportedTools)
					{
						if (!m_toolDevicesMappings.ContainsKey(tool))
						{
							m_toolDevicesMappings.Add(tool, new SortedSet<string>());
						}

						// A tool named by several devices collects all of their names; duplicates
						// collapse in the set.
						m_toolDevicesMappings[tool].Add(device.Name); 
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Checks if the serial number matches any of the serial number masks
		/// </summary>
		/// <param name="maps">Name and serial number maps</param>
		/// <param name="serial">Serial number</param>
		/// <returns>True if any mask matches the serial number else false.</returns>
		private bool isRegexMatchingSerialNumberMaps(IEnumerable<NameSerialNumberMap> maps, string serial)
		{
			// Each mask is a regular expression and can match anywhere in the serial unless it
			// carries anchors. An invalid pattern throws.
			foreach (var map in maps)
			{
				if (Regex.IsMatch(serial, map.SerialNumberMask))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the Tool Info based of the Type provided
		/// </summary>
		/// <param name="toolType">Tool Type required</param>
		/// <returns>Tool Info Information</returns>
		public IEnumerable<IToolInfo> GetToolInfo(string toolType)
		{
			return GetTools().Where(e => AreToolsEqual(e.Type, toolType));
		}

		/// <summary>
		/// Gets a tool information based on the ToolType string and the ToolName string
		/// </summary>
		/// <param name="toolType"></param>
		/// <param name="toolName"></param>
		/// <returns></returns>
		public IToolInfo GetToolInfoFromName(string toolType, string toolName)
		{
			// Null arguments are treated as empty strings.
			toolName = toolName ?? string.Empty;
			toolType = toolType ?? string.Empty;

			// Type and name are joined and compared ignoring case, so both must match together.
			IToolInfo selectedToolInfo = GetTools().FirstOrDefault(e => AreToolsEqual(e.Type + e.Name, toolType + toolName));

			// We didnt find a match for tool type and name. To keep backward compatibilty with 6.2. Lets look for tool type only match.
			if (selectedToolInfo == null)
			{
				return GetToolInfo(toolType).FirstOrDefault();
			}

			return selectedToolInfo;
		}

		/// <summary>
		/// Gets a tool information based on the ToolType string, the ToolName string and the serialNumber string
		/// </summary>
		/// <param name="toolType"></param>
		/// <param name="toolName"></param>
		/// <param name="serialNumber"></param>
		/// <returns></returns>
		public IToolInfo GetToolInfoFromNameAndSerial(string toolType, string toolName, string serialNumber)
		{
			toolName = toolName ?? string.Empty;
			toolType = toolType ?? string.Empty;
			serialNumber = serialNumber ?? string.Empty;

			// Find the possible Tools of the specific type.
			IEnumerable<IToolInfo> theTools = GetTools().Where(e => AreToolsEqual(e.Type, toolType)).ToList();

			// With zero or one tool of the type, the serial number is not checked.
			if (theTools.Count() < 2)
			{
				return theTools.FirstOrDefault();
			}

			// Check the regex to match the serial number to an USB VID/PID combination
			theTools = theTools.Where(w => w.ToolConnection is UsbToolConnection && isRegexMatchingSerialNumberMaps(((UsbToolConnection)w.ToolConnection).GetDeviceProducts(), serialNumber)).ToList();

			IToolInfo selectedToolInfo = null;
			//Still more than one tool support that combination, so select the one with longest matching regex
			if (theTools.Count() < 2)
			{
				return theTools.FirstOrDefault();
			}

			// Each candidate is judged by the first of its masks that is longer than the best so
			// far. On equal length, the earlier candidate is kept.
			int maxlength = 0;
			foreach (var toolcandidate in theTools)
			{
				foreach (var map in ((UsbToolConnection)toolcandidate.ToolConnection).GetDeviceProducts())
				{
					if (map.SerialNumberMask.Length > maxlength)
					{
						selectedToolInfo = toolcandidate;
						maxlength = map.SerialNumberMask.Length;
						break;
					}
				}
			}

			return selectedToolInfo;
		}

		/// <summary>
		/// Returns all the non detectable tools
		/// </summary>
		/// <returns>All the non detectable tools</returns>
		public IEnumerable<IToolInfo> GetNonDetectableTools()
		{
			return GetTools().Where(e => !e.Detectable);
		}


		/// <summary>
		/// Gets all the tools information
		/// </summary>
		/// <returns>Tools information</returns>
		public IEnumerable<IToolInfo> GetTools()
		{
			lock (s_syncToolsLoad)
			{
				return m_tools.ToList();
			}
		}

		/// <summary>
		/// Gets all the tools that are debuggable. AVRONE,SIM is not going to be returned here.
		/// </summary>
		/// <returns>Tools information</returns>
		public IEnumerable<IToolInfo> GetDebugTools()
		{
			return GetTools().Where(tool => tool.DebuggingSupport);
		}

		/// <summary>
		/// Returns an image list of tools with 40 X 40 tool size.
		/// </summary>
		/// <returns>ImageList</returns>
		public ImageList GetToolImageList()
		{
			lock (s_syncToolsLoad)
			{
				return m_guiElements.ToolsImageList40X40();
			}
		}

		public Image GetImage(int imageIndex)
		{
			lock (s_syncToolsLoad)
			{
				return m_guiElements.ToolsImageList40X40().Images[imageIndex];
			}
		}

		/// <summary>
		/// Adds a tool image to the Image list service
		/// </summary>
		/// <param name="image">Tool image</param>
		/// <param name="identifier">Unique name to identify the image</param>
		/// <returns>A unique id for this image in the image service</returns>
		public int SetToolImage(Image image, string identifier)
		{
			// Returns the count after adding, one past the new image's index. With 10 images
			// already present it returns 11, and the image sits at index 10.
			lock (s_syncToolsLoad)
			{
				m_guiElements.ToolsImageList40X40().Images.Add(identifier, image);
				return m_guiElements.ToolsImageList40X40().Images.Count;
			}
		}

		/// <summary>
		/// Checks if a device working with the specified tool
		/// </summary>
		/// <param name="toolType">Tool Name</param>
		/// <param name="deviceName">Device Name</param>
		/// <returns>True if the device is compatible else false.</returns>
		public bool IsDeviceCompatibleWithTool(string toolType, string deviceName)
		{
			lock (s_syncToolsLoad)
			{
				// Tool types match ignoring case through the dictionary comparer.
				if (m_toolDevicesMappings.ContainsKey(toolType))
				{
					// Device names compare ignoring case by a linear scan, because the set orders
					// with the default string comparer.
					if (m_toolDevicesMappings[toolType].Contains(deviceName, StringComparer.InvariantCultureIgnoreCase))
					{
						return true;
					}

					return false;
				}

				return false;
			}
		}

		/// <summary>
		/// Gets a list of Compatible tool types for the device 
		/// </summary>
		/// <param name="deviceName">Device Name</param>
		/// <returns>A list of compatible tool types</returns>
		public IEnumerable<string> GetCompatibleToolTypes(string deviceName)
		{
			if (string.IsNullOrEmpty(deviceName))
			{
				throw new ArgumentException("deviceName");
			}

			lock (s_syncToolsLoad)
			{
				// Device names are matched with the set's own comparer here, so letter case
				// counts.
				return m_toolDevicesMappings.Where(x => x.Value.Contains(deviceName)).Select(x => x.Key).ToList();
			}
		}

		/// <summary>
		/// Gets a list of device name for the tool
		/// </summary>
		/// <param name="toolType">Tool Name</param>
		/// <returns></returns>
		public IEnumerable<string> GetCompatibleDeviceNames(string toolType)
		{
			if (string.IsNullOrEmpty(toolType))
			{
				throw new ArgumentException("ToolType");
			}

			lock (s_syncToolsLoad)
			{
				return m_toolDevicesMappings.Where(toolDevicesMap => AreToolsEqual(toolType, toolDevicesMap.Key)).SelectMany(toolDevicesMap => toolDevicesMap.Value, (toolDevicesMap, device) => device).ToList();
			}
		}

		/// <summary>
		/// Gets Tool Names
		/// </summary>
		/// <param name="toolType">Tool Type</param>
		/// <returns>A list of tool names</returns>
		public IEnumerable<string> GetToolNames(string toolType)
		{
			if (string.IsNullOrEmpty(toolType))
			{
				throw new ArgumentException("toolType");
			}

			var toolInfoForTools = GetToolInfo(toolType);

			if (toolInfoForTools == null)
			{
				throw new InvalidOperationException(string.Format("There is no matching tools for the specified tool type {0}", toolType));
			}

			return toolInfoForTools.Select(x => x.Name);
		}

		/// <summary>
		/// Gets the singleton of Tool Service
		/// </summary>
		/// <param name="options">Tool Options</param>
		/// <returns>Tool Service</returns>
		public static ToolInfoService GetToolServiceSingleton(ToolServiceOptions options)
		{
			// Double-checked creation. Only the first call's options are used; later calls get the
			// existing instance unchanged.
			if (s_theInfoService == null)
			{
				lock (s_syncObject)
				{
					if (s_theInfoService == null)
					{
						s_theInfoService = new ToolInfoService(options);
					}
				}
			}

			return s_theInfoService;
		}

		public static ToolInfoService GetToolServiceSingleton()
		{
			return GetToolServiceSingleton(null);
		}

		public void SetOptions(ToolServiceOptions options)
		{
			m_options = options;
		}

		public IToolServiceOptions GetOptions()
		{
			return m_options;
		}

		public ToolInfoService()
			: this(null)
		{
		}
		public ToolInfoService(ToolServiceOptions options)
		{
			SetOptions(options);
			m_toolDevicesMappings = new ToolDeviceMappings(StringComparer.OrdinalIgnoreCase);
			m_tools = new List<ToolInfo>();
			m_toolDirNameMappings = new ToolTypeMappings(StringComparer.OrdinalIgnoreCase);
			m_guiElements = new WindowsFormElements();
			// Loading starts at construction, so lookups made before it finishes can see empty
			// lists.
			m_loaderThread = new Thread(LazyToolUpdate) { Priority = ThreadPriority.Normal, IsBackground = true };
			m_loaderThread.Start();
		}


		public void Initialize()
		{
		}

		private static bool AreToolsEqual(string tool1, string tool2)
		{
			return String.Equals(tool1, tool2, StringComparison.OrdinalIgnoreCase);
		}
	}
}
