using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml.Linq;
using ObvaFen.Library.Tool;
using ObvaFen.Services;
using ObvaFen.Services.Tool;


namespace Teltarex.VsIde.AvrStudio.Services.ToolService
{
	/// <summary>
	///   This class implements the IToolInfo interface 
	///   and contains all the relevant information needed to add a tool
	/// </summary>
	public class ToolInfo : IToolInfo
	{
		private readonly FileInfo m_descriptionFile;
		private string m_type;
		private string m_name;
		private string m_providerName;
		private string m_description;
		private int m_imageIndex;
		private bool m_detectable;
		private bool m_alwaysAvailable;
		
		private readonly bool m_valid;
		private Image m_toolImage;

		public Image ToolImage
		{
			get { return m_toolImage; }
		}

		public IToolConnection ToolConnection { get; private set; }
		public string WebPage { get; set; }
		public string WebShop { get; set; }

		/// <summary>
		/// This creates an actual ToolInfo from a  xml file description.
		/// The class contructor reads the toolDescriptionFile.
		/// </summary>		
		public ToolInfo(FileInfo toolDescriptionFile)
		{
			m_descriptionFile = toolDescriptionFile;
			
			// A missing file or a rejected format does not throw. The failure goes to the status
			// log, and the result is exposed through IsValid.
			m_valid = ParseToolInfoXmlFile();
		}

		/// <summary>
		/// This creates a ToolInfo from the given values without reading a file.
		/// </summary>
		public ToolInfo(FileInfo descriptionFile, string type, string name, string providerName, string description, int imageIndex, bool debuggingSupport, bool detectable, bool alwaysAvailable, bool valid)
		{
			// Nothing is parsed on this path: the interface lists stay empty, ToolConnection stays
			// null and the trace flags stay false.
			m_descriptionFile = descriptionFile;
			m_type = type;
			m_name = name;
			m_providerName = providerName;
			m_description = description;
			m_imageIndex = imageIndex;
			DebuggingSupport = debuggingSupport;
			m_detectable = detectable;
			m_alwaysAvailable = alwaysAvailable;
			m_valid = valid;
		}

		public bool ProgrammingSupport { get; set; }

		//<summary>
		//Denotes if the tool has at least one of the features associated with the <see cref="ToolInfo.DebuggingInterfaces"/> list.
		//</summary>
		public bool DebuggingSupport { get; private set; }

		//<summary>
		//Denotes if the tool supports trace functionality.
		//</summary>
		public bool TraceSupport { get; private set; }

		//<summary>
		//Denotes if the tool supports data trace functionality.
		//</summary>
		public bool DataTraceSupport { get; private set; }
		
		//<summary>
		// Denotes the list of programming interfaces the tool supports. 
		//</summary>
		public IEnumerable<IProgDbgInterface> ProgrammingInterfaces { get; private set; } = new List<IProgDbgInterface>();

		//<summary>
		// Denotes the list of debugging interfaces the tool supports. 
		//</summary>
		public IEnumerable<IProgDbgInterface> DebuggingInterfaces { get; private set; } = new List<IProgDbgInterface>();

		//<summary>
		// List of custom properties that a tool can have
		//</summary>
		private readonly List<ToolInfoCompositeProperty> m_toolInfoProperties = new List<ToolInfoCompositeProperty>();
		public IEnumerable<ToolInfoCompositeProperty> ToolInfoProperties => m_toolInfoProperties;

		//<summary>
		//The type of the tool described by this object. Every tool has a unique type.
		//</summary>
		public string Type => m_type;

		//<summary>
		//Denotes if the tool can me implicitly detected by its <To>ProviderName></To>.
		//</summary>
		public bool Detectable => m_detectable;

		//<summary>
		//Denotes if the tool is always available. This is mostly true for 
		//debugging tools that are always available such as the Simulator.
		//</summary>
		public bool AlwaysAvailable => m_alwaysAvailable;
		
		public bool HasProps()
		{
			// Tools that are always available report no properties, and every other tool does.
			return !AlwaysAvailable;
		}

		//<summary>
		//The name of the tool that this object describes.
		//</summary>
		public string Name => m_name;

		//<summary>
		//The file corresponding to this tool info object.
		//</summary>
		public FileInfo DescriptionFile => m_descriptionFile;

		//<summary>
		//A description of the tool describe by this object.
		//</summary>
		public string Description => m_description;

		//<summary>
		//The index in the <see cref="ATToolServiceProvider.ToolsImageIndexer"/> image list.
		//This is used for the icons of the tools shown in the GUI.
		//</summary>
		public int ImageListIndex
		{
			get { return m_imageIndex; }
			set { m_imageIndex = value; }
		}

		//<summary>
		//This is the name of the plugin containing this tool
		//</summary>
		public string ProviderName => m_providerName;

		//<summary>
		// Denotes if the tool info object is considered valid.
		//</summary>
		public bool IsValid => m_valid;

		private bool ParseToolInfoXmlFile()
		{
			if (!m_descriptionFile.Exists)
			{
				ATServiceProvider.StatusService.ReportStatus(new Status(41000, StatusSeverity.Error,  "Tool service failed to find file: " + m_descriptionFile.FullName));
				return false;
			}
			try
			{
				XElement root = XElement.Load(m_descriptionFile.FullName);
				// XName.ToString includes any namespace as "{ns}local", so a namespaced root does
				// not match.
				if (!root.Name.ToString().Equals(Resources.XMLNodeToolInfo))
				{
					return false;
				}
				XAttribute versionAttribute;
				// The version has to match the supported version string exactly; no range or newer
				// version is accepted.
				if ((versionAttribute = root.Attribute(Resources.XMLAttributeVersion)) == null || !versionAttribute.Value.Equals(Resources.ToolInfoSupportedVersion))
				{
					ATServiceProvider.StatusService.ReportStatus(new Status(41000, StatusSeverity.Error,  "Tool description file '" + m_descriptionFile.FullName + "' has an unsupported version."));
					return false;
				}
				// A missing type rejects the file without a status report, the same as a wrong
				// root element.
				if (!ParserUtils.GetElementValue(root, Resources.XMLNodeType, out m_type))
				{
					return false;
				}

				// Name and provider default to the Unknown resource, while the description, web
				// page and web shop default to empty strings.
				m_name = ParserUtils.GetElementValue(root, Resources.XMLNodeName, Resources.Unknown);
				m_providerName = ParserUtils.GetElementValue(root, Resources.XMLNodeProvider, Resources.Unknown);
				m_description = ParserUtils.GetElementValue(root, Resources.XMLNodeDescription, string.Empty);
				// A tool is detectable unless the file says otherwise, and is not always available
				// unless it says so.
				m_detectable = ParserUtils.GetElementValue(root, Resources.XMLNodeDetectable, true);
				m_alwaysAvailable = ParserUtils.GetElementValue(root, Resources.XMLNodeAlwaysAvailable, false);
				WebPage = ParserUtils.GetElementValue(root, Resources.XMLNodeWebPage, string.Empty);
				WebShop = ParserUtils.GetElementValue(root, Resources.XMLNodeWebShop, string.Empty);

				XElement guiElement;
				if ((guiElement = root.Element(Resources.XMLNodeAsoGui)) != null)
				{
					string imageIndexString = ParserUtils.GetElementValue(guiElement, Resources.XMLNodeImageIndex, string.Empty);
					int imageIndexAsInt;
					// A numeric ImageIndex wins over an Image file. When no valid index is given,
					// the index is 0 whether or not a custom image is loaded.
					if (!string.IsNullOrEmpty(imageIndexString) && Int32.TryParse(imageIndexString, out imageIndexAsInt))
					{
						m_imageIndex = imageIndexAsInt;					
					} else 
					{
						string result;
						imageIndexString = result = ParserUtils.GetElementValue(guiElement, Resources.XMLNodeImage, string.Empty);
						// The image name is resolved relative to the description file's directory.
						if (result != string.Empty && File.Exists(DescriptionFile.DirectoryName + "\\\\" + imageIndexString))
						{
							// If loading fails, a warning is reported and ToolImage stays null.
							m_toolImage = GetImageFromFile(DescriptionFile.DirectoryName+"\\\\"+imageIndexString);
							m_imageIndex = 0;
						}
						else
						{
							m_imageIndex = 0;
						}
					}
				}
				else
				{
					m_imageIndex = 0;
				}

				// The support flags are read independently of the interface lists, so a flag can
				// be true while its list is empty, and the reverse.
				DebuggingSupport = ParserUtils.GetElementValue(root, Resources.XMLNodeDebugSupport, false);
				// The interface container elements are matched ignoring case; most other elements
				// in this file are matched by exact name.
				XElement interfacesElement = ParserUtils.ElementsIgnoreCase(root, Resources.XMLNodeDebuggingInterfaces);
				DebuggingInterfaces = ParseInterfaces(interfacesElement);

				ProgrammingSupport = ParserUtils.GetElementValue(root, Resources.XMLNodeProgrammingSupport, false);
				interfacesElement = ParserUtils.ElementsIgnoreCase(root, Resources.XMLNodeProgrammingInterfaces);
				ProgrammingInterfaces = ParseInterfaces(interfacesElement);

				XElement connectionElement = ParserUtils.ElementsIgnoreCase(root, Resources.XMLNodeConnection);
				
				ToolConnection = connectionElement == null ? new GenericToolConnection() : ParseToolConnection(connectionElement);
				
				ParseTraceSupport(root);

				ParseToolInfoProperties(root);
			}
			catch (InvalidOperationException ex)
			{
				// Only InvalidOperationException and XmlException are caught and turned into an invalid tool info.
				// Any other exception from loading or parsing propagates to the caller.
				ATServiceProvider.StatusService.ReportStatus(new Status(41000, StatusSeverity.Error,  "Failed to parse tool description file '" + m_descriptionFile.FullName + "'", ex));
				return false;
			}
			catch (System.Xml.XmlException ex)
			{
				ATServiceProvider.StatusService.ReportStatus(new Status(41000, StatusSeverity.Error,  "Failed to parse tool description file '" + m_descriptionFile.FullName + "'", ex));
				return false;
			}
			return true;
		}

		private void ParseTraceSupport(XElement root)
		{
			// Both flags are reset first, so any path that leaves this method without a match
			// reports no trace support.
			TraceSupport = false;
			DataTraceSupport = false;
			XElement traceSupportElement;

			// The Supported attribute must be exactly lowercase "true". DataTrace is only looked
			// at inside a supported TraceSupport element, so data trace never appears without
			// trace.
			if ((traceSupportElement = root.Element(Resources.XMLNodeTraceSupport)) != null && ParserUtils.GetAttributeValue(traceSupportElement, Resources.XMLAttributeSupported, string.Empty) == "true")
			{
				TraceSupport = true;
				XElement dataTraceSupportElement;
				if ((dataTraceSupportElement = traceSupportElement.Element(Resources.XMLNodeDataTrace)) != null && ParserUtils.GetAttributeValue(dataTraceSupportElement, Resources.XMLAttributeSupported, string.Empty) == "true")
				{
					DataTraceSupport = true;
				}
			}
		}

		private Image GetImageFromFile(string imageName)
		{
			try
			{
				return Image.FromFile(Path.GetFullPath(imageName), true);
			}
			catch (Exception ex)
			{
				ATServiceProvider
					.StatusService.ReportStatus(new Status(41000, StatusSeverity.Warning,  "Failed to load image '" + imageName + "'. " +
																					ex));
				return null;
			}
		}

		//<summary>
		// Parses a list of interfaces from an interfaces element.
		//</summary>
		//<param name="interfacesElement">The interface element containing the relevant sub element with all the interfaces.</param>
		//<returns>Returns an empty list if there are no interfaces filled in or no element is passed as an argument.</returns>
		private IEnumerable<IProgDbgInterface> ParseInterfaces(XElement interfacesElement)
		{
			List<IProgDbgInterface> list = new List<IProgDbgInterface>();
			if (interfacesElement == null)
			{
				return list;
			}
			foreach (XElement element in interfacesElement.Elements(Resources.XMLNodeInterface))
			{
				ProgDbgInterface result;
				string interfaceName = ParserUtils.GetAttributeValue(element, Resources.XMLAttributeInterfaceName, "");
				if (interfaceName == ToolDeviceInterfaceName.Jtag)
				{
					// Only JTAG carries daisy-chain settings. DaisyChain is null when no
					// DaisyChain element is present.
					JtagInterface interface2 = new JtagInterface {InterfaceClock = ParseClock(element), DaisyChain = ParseDaisychainSettings(element)};
					// A missing element defaults to "never", and any unrecognised value also maps
					// to Never.
					string modeStr = ParserUtils.GetElementValue(element, Resources.XMLNodeExternalReset, "never");
					if (modeStr.Equals(Resources.XMLNodeExternalResetAlways))
					{
						interface2.ExternalReset = JtagUseExternalReset.Always;
					}
					else if (modeStr.Equals(Resources.XMLNodeExternalResetSelectable))
					{
						interface2.ExternalReset = JtagUseExternalReset.Selectable;
					}
					else
					{
						interface2.ExternalReset = JtagUseExternalReset.Never;
					}
					result = interface2;
				}
				else if (interfaceName == ToolDeviceInterfaceName.Pdi)
				{
					PdiInterface interface2 = new PdiInterface {InterfaceClock = ParseClock(element)};
					result = interface2;
				}
                else if (interfaceName == ToolDeviceInterfaceName.Updi)
                {
                    UpdiInterface interface2 = new UpdiInterface { InterfaceClock = ParseClock(element) };
                    result = interface2;
                }
                else if (interfaceName == ToolDeviceInterfaceName.AWire)
				{
					AWireInterface interface2 = new AWireInterface {InterfaceClock = ParseClock(element)};
					result = interface2;
				}
				else if (interfaceName == ToolDeviceInterfaceName.Isp)
				{
					IspInterface interface2 = new IspInterface {InterfaceClock = ParseClock(element)};
					result = interface2;
				}
				else if (interfaceName == ToolDeviceInterfaceName.Swd)
				{
					SwdInterface interface2 = new SwdInterface { InterfaceClock = ParseClock(element) };
					result = interface2;
				}
				else
				{
					// An unrecognised or empty interface name still produces an entry, with no
					// clock, so it appears in the list.
					result = new ProgDbgInterface();
				}
				// The display name, minimum property and types are applied to every interface,
				// whatever concrete class was created above.
				result.Name = ParserUtils.GetAttributeValue(element, Resources.XMLAttributeInterfaceDisplayName, "");
				result.MinimumPropertyValue = ParserUtils.GetAttributeValue(element, Resources.XMLAttributeMinimumPropertyValue, 0);
				result.MinimumPropertyName = ParserUtils.GetAttributeValue(element, Resources.XMLAttributeMinimumPropertyName, "");

				XElement interfaceTypesElement;
				if ((interfaceTypesElement = element.Element(Resources.XMLNodeInterfaceTypes)) != null)
				{
					foreach (XElement interfaceTypeElement in interfaceTypesElement.Elements(Resources.XMLNodeInterfaceType))
					{
						result.AddType(interfaceTypeElement.Value);
					}
				}
				list.Add(result);
			}
			return list;
		}
		
		//<summary>
		//Extracts properties for a daisychain from a <To>ProgrammingInterface</To> or
		//<To>DebuggingInterface</To> element.
		//</summary>
		private DaisychainSettings ParseDaisychainSettings(XElement interfaceElement)
		{
			XElement element;
			if ((element = interfaceElement.Element(Resources.XMLNodeDaisyChain)) != null)
			{
				// Any limit that is not given defaults to 0, and auto-detect defaults to false.
				return new DaisychainSettings { MaxDevicesBefore = ParserUtils.GetAttributeValue(element, Resources.XMLNodeDsyMaxDevicesBefore, 0), MaxDevicesAfter = ParserUtils.GetAttributeValue(element, Resources.XMLNodeDsyMaxDevicesAfter, 0), MaxBitsBefore = ParserUtils.GetAttributeValue(element, Resources.XMLNodeDsyMaxBitsBefore, 0), MaxBitsAfter = ParserUtils.GetAttributeValue(element, Resources.XMLNodeDsyMaxBitsAfter, 0), DaisyChainAutoDetect = ParserUtils.GetAttributeValue(element, Resources.XMLAttributeDaisyChainAutoDetect, false) };
			}
			return null;
		}

		//<summary>
		//Reads the USB vendor id from a connection element.
		//</summary>
		private string ParseUsbVendorId(XElement element)
		{
			return ParserUtils.GetElementValue(element, Resources.XMLNodeUsbVendorId, string.Empty);
		}

		private List<string> ParseUsbProductIds(XElement element)
		{
			List<string> list = new List<string>();
			// Every element nested two levels deep is collected, with no filtering by name.
			foreach (XElement element2 in element.Elements().Elements())
			{
				list.Add(element2.Value);
			}
			return list;
		}

		private string ParseUsbProductId(XElement element)
		{
			return ParserUtils.GetElementValue(element, Resources.XMLNodeUsbProductId, string.Empty);
		}

		private IEnumerable<NameSerialNumberMap> ParseUsbDeviceProduct(XElement baseElement)
		{
			List<NameSerialNumberMap> list = new List<NameSerialNumberMap>();
			foreach (XElement element2 in baseElement.Elements(Resources.XMLNodeUsbDeviceProducts).Elements())
			{
				// Products without a serial number attribute use the single-argument map.
				if (element2.Attribute(Resources.XMLAttributeUsbDeviceProductSerialNumber) == null)
				{
					list.Add(new NameSerialNumberMap(element2.Value));
				}
				else
				{
					list.Add(new NameSerialNumberMap(element2.Value, element2.Attribute(Resources.XMLAttributeUsbDeviceProductSerialNumber).Value));
				}
			}
			return list;
		}

		private IToolConnection ParseToolConnection(XElement element)
		{
			IToolConnection connection = null;
			// Connection types are compared case-sensitively. An unrecognised type returns null,
			// whereas a missing Connection element gives a GenericToolConnection instead.
			if (ParserUtils.GetAttributeValue(element, Resources.XMLAttributeConnectionType, string.Empty) == "USB")
			{
				List<string> list;
				// A single ProductId element takes precedence. Only when it is absent or empty is
				// the list built, and that list takes the text of every grandchild element of the
				// connection, whatever those elements are named.
				if (ParseUsbProductId(element) == string.Empty)
				{
					list = ParseUsbProductIds(element);
				}
				else
				{
					list = new List<string> { ParseUsbProductId(element) };
				}
				connection = new UsbToolConnection(ParserUtils.GetAttributeValue(element, Resources.XMLAttributeConnectionType, string.Empty), ParserUtils.GetAttributeValue(element, Resources.XMLAttributeConnectionName, string.Empty), ParseUsbVendorId(element), list, ParseUsbDeviceProduct(element), ParserUtils.GetElementValue(element, "ConnectionDescription", string.Empty));
			}
			else if (ParserUtils.GetAttributeValue(element, Resources.XMLAttributeConnectionType, string.Empty) == "Serial")
			{
				connection = new SerialToolConnection(ParserUtils.GetAttributeValue(element, Resources.XMLAttributeConnectionType, string.Empty), ParserUtils.GetAttributeValue(element, Resources.XMLAttributeConnectionName, string.Empty), ParserUtils.GetElementValue(element, "ConnectionDescription", string.Empty));
			}
			else if (ParserUtils.GetAttributeValue(element, Resources.XMLAttributeConnectionType, string.Empty) == "IP")
			{
				connection = new IPToolConnection(ParserUtils.GetAttributeValue(element, Resources.XMLAttributeConnectionType, string.Empty), ParserUtils.GetAttributeValue(element, Resources.XMLAttributeConnectionName, string.Empty), ParserUtils.GetElementValue(element, "ConnectionDescription", string.Empty));
			}
			return connection;
			
		}

		//<summary>
		//Parses a clock for an interface element and returns it.
		//</summary>
		private Clock ParseClock(XElement interfaceElement)
		{
			Clock clock = null;
			XElement element;
			if ((element = interfaceElement.Element(Resources.XMLNodeClock)) != null)
			{
				clock = new Clock {Name = ParserUtils.GetAttributeValue(element, Resources.XMLAttributeClockName, "Clock"), Description = ParserUtils.GetElementValue(element, Resources.XMLNodeClockDescription, "")};
				string clockType = ParserUtils.GetAttributeValue(element, Resources.XMLAttributeClockType, "");
				clock.Unit = ParserUtils.GetElementValue(element, Resources.XMLNodeClockUnit, "");
				clock.MaxFrequency = ParserUtils.GetElementValue(element, Resources.XMLNodeMaxFrequency, 1000000);
				clock.MinFrequency = ParserUtils.GetElementValue(element, Resources.XMLNodeMinFrequency, 1000);
				// The default frequency falls back to MinFrequency, so MinFrequency must be read
				// first. With neither element present, Min is 1000 and Default becomes 1000 as
				// well.
				clock.DefaultFrequency = ParserUtils.GetElementValue(element, Resources.XMLNodeDefaultFrequency, clock.MinFrequency);
				// Only the two spellings below are accepted, compared case-sensitively. Any other
				// type, including a missing attribute, discards the clock, so the interface gets a
				// null InterfaceClock even though a Clock element exists.
				switch (clockType)
				{
				case "Continous":
					clock.Type = ClockType.Continuous;
					break;
				case "Discrete":
				{
					clock.Type = ClockType.Discrete;
					XElement frequenciesElement;
					if ((frequenciesElement = element.Element(Resources.XMLNodeFrequencies)) != null)
					{
						foreach (XElement ele in frequenciesElement.Descendants(Resources.XMLNodeFrequency))
						{
							// A frequency element whose value cannot be read is still added, as
							// -1.
							int freq = ParserUtils.GetElementValue(ele, -1);
							clock.AddFrequency(freq);
						}
					}
					break;
				}
				default:
					clock = null;
					break;
				}
			}
			return clock;
		}

		//<summary>
		//Parses the custom properties a tool can have
		//</summary>
		private void ParseToolInfoProperties(XElement parent)
		{
			XElement toolinfoELements;
			if ((toolinfoELements = parent.Element(Resources.XMLNodeToolInfoProperties)) != null)
			{
				//Go over all the composite elements for this tool
				foreach (XElement compo in toolinfoELements.Elements(Resources.XMLNodeToolInfoCompositeProperty))
				{
					ToolInfoCompositeProperty tiProp = new ToolInfoCompositeProperty
					{
						Description = ParserUtils.GetAttributeValue(compo, Resources.XMLAttributeToolInfoPropertyDescription, ""),
						FormatString = ParserUtils.GetAttributeValue(compo, Resources.XMLAttributeToolInfoPropertyFormatString, ""),
						Properties = new List<ToolInfoProperty>()
					};

					foreach (XElement prop in compo.Elements(Resources.XMLNodeToolInfoProperty))
					{
						ToolInfoProperty p = new ToolInfoProperty
						{
							Name = ParserUtils.GetAttributeValue(prop, Resources.XMLAttributeToolInfoPropertyName, "")
						};

						string type = ParserUtils.GetAttributeValue(prop, Resources.XmlAttributeToolInfoPropertyType, "");

						// Only a placeholder value is set by declared type. Values are not read
						// from the file, and an unknown type leaves Value null.
						switch (type)
						{
							case "String":
								p.Value = "";
								break;
							case "Int64":
								p.Value = (long)0;
								break;
							default:
								p.Value = null;
								break;
						}
						tiProp.Properties.Add(p);
					}
					// Properties accumulate in the instance's list, so calling this method twice
					// would duplicate entries.
					m_toolInfoProperties.Add(tiProp);
				}
			}
		}

		/// <summary>
		///	The tool info description files are read from disk and converted to "live"
		///	ToolInfo instances. An equal method is used to ensure that the same file
		///	is not read twice i.e. to make sure that that no dublicates exists.
		/// </summary>
		/// <param name="obj">The tool info which is compared for equality</param>
		/// <returns><code>true</code> if the parsed tool info descriptions are equal, othervice <code>false</code></returns>
		public override bool Equals(object obj)
		{
			// This is a reference-equality shortcut before the type comparison.
			if (this == obj)
			{
				return true;
			}
			ToolInfo info = obj as ToolInfo;
			if (info == null)
			{
				return false;
			}
			// Equality depends only on Type, so two description files that declare the same type
			// count as duplicates even if every other field differs.
			return Type == info.Type;
		}

		/// <summary>
		///	Hash based on the tool type
		/// </summary>
		public override int GetHashCode()
		{
			// This stays consistent with Equals because both use only Type. Type must be non-null
			// here, which holds for any instance that got past the type check while parsing.
			return Type.GetHashCode();
		}
		
		/// <summary>
		/// Returns the Name
		/// </summary>
		public override string ToString()
		{
			// This can be null when the tool was built without a name.
			return m_name;
		}
	}

}
