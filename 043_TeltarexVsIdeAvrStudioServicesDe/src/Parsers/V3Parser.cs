/*
 * Reads a device description XML into a Device object in two stages. Parse loads the file, runs
 * the basic stage (part signatures and attributes, variants, interfaces and address spaces) and
 * records the file path on the device. ParseAdvanced later reloads that path, adds modules and
 * peripherals, and then asks the device to update its register addresses. The advanced stage
 * depends on the basic one, because peripherals look up their address spaces by id in the list the
 * basic stage built. Failures in either stage are caught and reported through the status service
 * with code 40000.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ObvaFen.Services;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService.Parsers
{
	/// <summary>
	/// This class handles the parsing of Aspen Device Description XMLs.
	/// </summary>
	public static class V3Parser
	{
		#region Constructor

		/// <summary>
		/// Static constructor
		/// </summary>
		static V3Parser()
		{
		}

		#endregion

		#region Parsing

		/// <summary>
		/// Parses the device file with the given device family.
		/// </summary>
		/// <param name="deviceName">Name of the device being parsed. This method will not override the name set in the device description file.</param>
		/// <param name="deviceFamily">The device family to which to assign the given device to.</param>
		/// <param name="file">Filepath of the xml file to parse.</param>
		/// <returns>The parsed device if succeeded, null otherwise.</returns>
		internal static Device Parse(string deviceName, string deviceFamily, string file)
		{
			// The whole load-and-parse is wrapped so no exception escapes; on any failure the
			// catch reports it and control falls through to return null.
			try
			{
				var root = XElement.Load(file);
				var dev = ParseXml(deviceName, deviceFamily, root);
				// ParseAdvanced reloads the XML from this path, so it must be set before that call
				// can do anything.
				dev.DeviceDescriptionFile = file;
				return dev;
			}
			catch (Exception exc)
			{
				// Both branches report the same code and severity; the exception type only picks
				// the message, and the exception object itself is not passed on.
				if (exc is ArgumentNullException ||
					exc is FileNotFoundException ||
					exc is UriFormatException ||
					exc is NullReferenceException ||
					exc is System.Xml.XmlException
					)
					ReportStatus(new Status(40000, StatusSeverity.Error, "Failed parsing part description file " + file));
				else
					ReportStatus(new Status(40000, StatusSeverity.Error, "Unhandled exception while parsing part description file " + file));
			}
			// Reached only after the catch block has reported the failure.
			return null;
		}

		/// <summary>
		/// Parses the device xml with the given device family.
		/// </summary>
		/// <param name="deviceName">Name of the device being parsed. This method will not override the name set in the device description file.</param>
		/// <param name="deviceFamily">The device family to which to assign the given device to.</param>
		/// <param name="root">XML to parse.</param>
		internal static Device ParseXml(string deviceName, string deviceFamily, XElement root)
		{
			// A fresh device; the overload below fills a device the caller already holds.
			var dev = new Device();

			return ParseXml(root, deviceName, deviceFamily, dev);
		}

		/// <summary>
		/// Fills the given device in place and returns that same instance.
		/// </summary>
		internal static Device ParseXml(XElement root, string deviceName, string deviceFamily, Device dev)
		{
			ParseBasic(deviceName, deviceFamily, root, dev);

			return dev;
		}

		/// <summary>
		/// Reads the DDF for the attached device.
		/// </summary>
		/// <param name="device">The device to parse.</param>
		internal static void ParseAdvanced(Device device)
		{
			// Any exception, including one thrown partway through, is reported below; lists
			// assigned before the failure stay on the device.
			try
			{
				//Make sure to update the register addresses when all registers are added
				if (device.DeviceDescriptionFile != null)
				{
					// The file is read again from disk rather than kept from Parse, so it must
					// still exist at the recorded path.
					var root = XElement.Load(device.DeviceDescriptionFile);
					// Peripherals resolve their address spaces through the list ParseMemory built,
					// so the device must already have gone through Parse or ParseXml.
					ParseModules(root, device);
					ParsePeripherals(root, device);
					// Runs last so that it sees the register groups of every peripheral added
					// above.
					device.UpdateRegisterAddresses();
				}
			}
			catch (Exception exc)
			{
				if (exc is ArgumentNullException ||
					exc is FileNotFoundException ||
					exc is UriFormatException ||
					exc is NullReferenceException ||
					exc is System.Xml.XmlException
					)
					ReportStatus(new Status(40000, StatusSeverity.Error, "Failed parsing part description file " + device.DeviceDescriptionFile));
				else
					ReportStatus(new Status(40000, StatusSeverity.Error, "Unhandled exception while parsing part description file " + device.DeviceDescriptionFile));
			}
		}

		#endregion

		#region Level One (Top) Elements

		/// <summary>
		/// Order matters: ParsePart sets Name and Architecture, which ParseInterfaces uses in its
		/// error message and ParseMemory uses to decide which segments get their own address space.
		/// </summary>
		private static void ParseBasic(string deviceName, string deviceFamily, XElement root, Device dev)
		{
			ParsePart(deviceName, deviceFamily, root, dev);
			ParseVariants(root, dev);
			ParseInterfaces(root, dev);
			ParseMemory(root, dev);
		}

		private static void ParsePart(string deviceName, string deviceFamily, XElement root, Device device)
		{
			// A missing devices or device element leaves the device without name, family or
			// signature, but it is not treated as an error.
			var devices = root.Element("devices");
			if (devices == null)
				return;

			var devicesDevice = devices.Element("device");
			if (devicesDevice == null)
				return;

			XElement propertyGroups = devicesDevice.Element("property-groups");
			if (propertyGroups != null)
			{

				// Only property groups named SIGNATURES feed the signature; every group, these
				// included, is also stored later through GetPropertyGroups.
				foreach (var propgroup in propertyGroups.Elements("property-group"))
				{
					if (ParseLib.ParseStringAttribute(propgroup.Attribute("name")).Equals("SIGNATURES"))
					{
						// Reset for each SIGNATURES group, so a group without a JTAGID property
						// leaves zero rather than an earlier value.
						device.JtagId = 0;
						uint signature0 = 0;
						uint signature1 = 0;
						uint signature2 = 0;
						uint chipIdSignature = 0;

						// A repeated property name overwrites the earlier value; the three chip-id
						// names all write the same variable, so the last one present wins.
						foreach (var prop in propgroup.Elements("property"))
						{
							switch (ParseLib.ParseStringAttribute(prop.Attribute("name")))
							{
								case "SIGNATURE0":
									signature0 = (uint) ParseLib.ParseIntAttribute(prop.Attribute("value"));
									break;
								case "SIGNATURE1":
									signature1 = (uint)ParseLib.ParseIntAttribute(prop.Attribute("value"));
									break;
								case "SIGNATURE2":
									signature2 = (uint)ParseLib.ParseIntAttribute(prop.Attribute("value"));
									break;
								case "JTAGID":
									device.JtagId = (uint)ParseLib.ParseIntAttribute(prop.Attribute("value"));
									break;
								case "CHIPID_CIDR":
									chipIdSignature = (uint)ParseLib.ParseIntAttribute(prop.Attribute("value"));
									break;
								case "DSU_DID":
									chipIdSignature = (uint)ParseLib.ParseIntAttribute(prop.Attribute("value"));
								break;
								case "LPMCU_CHIP_ID_REV_ID":
									chipIdSignature = (uint)ParseLib.ParseIntAttribute(prop.Attribute("value"));
								break;
							}
						}

						// A nonzero chip-id value takes precedence; otherwise the three signature
						// bytes are packed high to low, e.g. 0x12, 0x34 and 0x56 give 0x123456.
						if (chipIdSignature == 0)
						{
							device.Signature = (signature0 << 16) + (signature1 << 8) + signature2;
						} 
						else
						{
							device.Signature = chipIdSignature;
						}
					}
				}
			}

			// The caller's name and family are used as given; no name is read from the file here.
			device.Name = deviceName;
			device.FromRevision = ParseLib.ParseStringAttribute(devicesDevice.Attribute("from-revision"));
			device.ToRevision = ParseLib.ParseStringAttribute(devicesDevice.Attribute("to-revision"));
			
			device.Architecture = ParseLib.ParseStringAttribute(devicesDevice.Attribute("architecture"));
			device.Family = deviceFamily;
			device.Series = ParseLib.ParseStringAttribute(devicesDevice.Attribute("series"));

			// Collects every property group of the device element, nested ones included.
			device.PropertyGroups = GetPropertyGroups(devicesDevice);
		}

		private static void ParseVariants(XElement root, Device device)
		{
			// Assigned before the early return, so Variants is an empty list rather than null when
			// the file has no variants element.
			device.Variants = new List<IVariant>();

			var variants = root.Element("variants");
			if (variants == null)
				return;

			// Every child element is taken as a variant, whatever its tag name.
			foreach (var element in variants.Elements())
			{
				var variant = new Variant()
				{
					OrderCode = ParseLib.ParseStringAttribute(element.Attribute("ordercode")),
					SpeedMax = ParseLib.ParseIntAttribute(element.Attribute("speedmax")),
					TempMin = ParseLib.ParseIntAttribute(element.Attribute("tempmin")),
					TempMax = ParseLib.ParseIntAttribute(element.Attribute("tempmax")),
					VccMin = ParseLib.ParseFloatAttribute(element.Attribute("vccmin")),
					VccMax = ParseLib.ParseFloatAttribute(element.Attribute("vccmax")),
					PackageType = ParseLib.ParseStringAttribute(element.Attribute("package")),
					PinOut = ParseLib.ParseStringAttribute(element.Attribute("pinout")),
					Caption = ParseLib.ParseStringAttribute(element.Attribute("caption"))
				};

				device.Variants.Add(variant);
			}
		}

		private static void ParseModules(XElement root, Device device)
		{
			// Replaced on each call, so a second ParseAdvanced does not append duplicate modules.
			device.Modules = new List<Module>();

			var modules = root.Element("modules");
			if (modules == null)
				return;

			foreach (var element in modules.Elements("module"))
			{
				var module = new Module
				{
					Guid = ParseLib.ParseStringAttribute(element.Attribute("guid")),
					FromRevision = ParseLib.ParseStringAttribute(element.Attribute("from-revision")),
					ToRevision = ParseLib.ParseStringAttribute(element.Attribute("to-revision")),
					Name = ParseLib.ParseStringAttribute(element.Attribute("name")),
					Caption = ParseLib.ParseStringAttribute(element.Attribute("caption")),
					Doc = ParseLib.ParseStringAttribute(element.Attribute("doc"))
				};

				// No parameter dictionary is passed, so count-param attributes are ignored and
				// reference counts come from the count attribute alone.
				module.RegisterGroups = ParseRegisterGroups(element);

				// set property groups
				module.PropertyGroups = GetPropertyGroups(element);

				// set value groups
				module.ValueGroups = GetValueGroups(element);

				// copy values into bit fields
				foreach (var regGrp in module.RegisterGroups)
				{
					foreach (var reg in regGrp.Registers)
					{
						foreach (var bitfield in reg.Bitfields)
						{
							var bf = bitfield as Bitfield;
							if (bf != null)
							{
								// A bitfield's ValuesKey is matched case-insensitively against the
								// module's value-group names; the first match becomes its Values,
								// and a bitfield with no match keeps whatever Values it had.
								var vgs = from vg in module.ValueGroups
										  where vg.Name.Equals(bf.ValuesKey, StringComparison.CurrentCultureIgnoreCase)
										  select vg;

								if (vgs.Count() > 0)
									bf.Values = vgs.First();
							}
						}
					}
				}
				device.Modules.Add(module);
			}
		}

		private static void ParsePeripherals(XElement root, Device dev)
		{
			/*
			 * 1) create peripheral
			 * 2) determine module
			 * 3) map module's register groups with instance's names attribute and let the peripheral's register link to the module's register.
			 *
			 */

			dev.Peripherals = new List<IPeripheral>();

			// Peripherals was reset above, so it ends up empty when the devices, device or
			// peripherals element is missing.
			var devices = root.Element("devices");
			if (devices == null)
				return;

			var devicesDevice = devices.Element("device");
			if (devicesDevice == null)
				return;

			var peripherals = devicesDevice.Element("peripherals");
			if (peripherals == null)
				return;

			// Each module element under peripherals names a module definition, and each of its
			// instance elements becomes one peripheral.
			foreach (var module in peripherals.Elements("module"))
			{
				string sModName = ParseLib.ParseStringAttribute(module.Attribute("name"));
				foreach (var instance in module.Elements("instance"))
				{
					string sInstName = ParseLib.ParseStringAttribute(instance.Attribute("name"));
					var peripheral = new Peripheral() {Name = sInstName};

					var parameters = instance.Element("parameters");
					// Stays null when the instance has no parameters element; a repeated param
					// name keeps its last value.
					Dictionary<string, string> paramDict = null;
					if (parameters != null)
					{
						paramDict = new Dictionary<string, string>();
						foreach (XElement param in instance.Element("parameters").Elements("param"))
						{
							string sPName = ParseLib.ParseStringAttribute(param.Attribute("name"));
							string sPValue = ParseLib.ParseStringAttribute(param.Attribute("value"));

							paramDict[sPName] = sPValue;
						}
					}
					// The module is built afresh for every instance from the modules section, with
					// this instance's parameters, so count-param references resolve per instance;
					// ParseModule returns null when no module, or more than one, carries this
					// name.
					var mod = ParseModule(root, sModName, paramDict);

					// set instance value groups to the module
					peripheral.ValueGroups = mod.ValueGroups;
					peripheral.Parameters = paramDict;

					// E.g. module caption "Timer" and instance "TC0" give "Timer (TC0)"; an empty
					// caption gives just "TC0".
					string sCaption = string.IsNullOrEmpty(mod.Caption) ? sInstName : mod.Caption + " (" + sInstName + ")";
					peripheral.Caption = sCaption;

					// Each instance register group copies the module group named by
					// name-in-module, renamed and placed at the instance offset; only the first
					// module group with that name is used, and an unmatched name adds nothing.
					foreach (var instReg in instance.Elements("register-group"))
					{
						string sName = ParseLib.ParseStringAttribute(instReg.Attribute("name"));
						string sNameInModule = ParseLib.ParseStringAttribute(instReg.Attribute("name-in-module"));
						string sAddrSpace = ParseLib.ParseStringAttribute(instReg.Attribute("address-space"));
						uint iOffset = (uint)ParseLib.ParseUInt64Attribute(instReg.Attribute("offset"));

						foreach (var regGrp in mod.RegisterGroups)
						{
							if (regGrp.Name.Equals(sNameInModule))
							{
								// Name and Address are set on the new object, so the module's own
								// group keeps its values.
								var rg = new RegisterGroup(regGrp);
								rg.Name = sName;
								// Looks the id up among the spaces ParseMemory produced; the
								// result is null when no id matches.
								rg.AddressSpace = GetAddressSpace(dev, sAddrSpace);
								rg.Address = iOffset;
								peripheral.RegisterGroups.Add(rg);

								break;
							}
						}
					}

					// Property groups come from the module element under peripherals, not from the
					// module definition.
					peripheral.PropertyGroups = GetPropertyGroups(module);

					// A second pass over the same elements records each group name's address space
					// and offset on the peripheral, whether or not a module group matched above.
					foreach (var instReg in instance.Elements("register-group"))
					{
						string sName =			ParseLib.ParseStringAttribute(instReg.Attribute("name"));
						ParseLib.ParseStringAttribute(instReg.Attribute("name-in-module"));
						string sAddrSpace =		ParseLib.ParseStringAttribute(instReg.Attribute("address-space"));
						uint iOffset = (uint)	ParseLib.ParseUInt64Attribute(instReg.Attribute("offset"));

						peripheral.SetRegisterGroupMapping(sName, GetAddressSpace(dev, sAddrSpace), iOffset);
					}

					dev.Peripherals.Add(peripheral);
				}
			}
		}

		/// <summary>
		/// With paramDict left null, every count-param falls back to the count attribute.
		/// </summary>
		private static Module ParseModule(XElement root, string name, Dictionary<string, string> paramDict = null)
		{
			var modules = root.Element("modules");
			if (modules == null)
				return null;

			try
			{
				// Single throws InvalidOperationException for zero or several matches, which the
				// catch below turns into a null result.
				XElement xmlModule = modules.Elements("module").Where(e => e.Attribute("name").Value.Equals(name)).Single();

				var module = new Module
				{
					Guid = ParseLib.ParseStringAttribute(xmlModule.Attribute("guid")),
					FromRevision = ParseLib.ParseStringAttribute(xmlModule.Attribute("from-revision")),
					ToRevision = ParseLib.ParseStringAttribute(xmlModule.Attribute("to-revision")),
					Name = ParseLib.ParseStringAttribute(xmlModule.Attribute("name")),
					Caption = ParseLib.ParseStringAttribute(xmlModule.Attribute("caption")),
					Doc = ParseLib.ParseStringAttribute(xmlModule.Attribute("doc"))
				};

				module.RegisterGroups = ParseRegisterGroups(xmlModule, paramDict);

				// set property groups
				module.PropertyGroups = GetPropertyGroups(xmlModule);

				// set value groups
				module.ValueGroups = GetValueGroups(xmlModule);

				// copy values into bit fields
				foreach (var regGrp in module.RegisterGroups)
				{
					foreach (var reg in regGrp.Registers)
					{
						foreach (var bitfield in reg.Bitfields)
						{
							var bf = bitfield as Bitfield;
							if (bf != null)
							{
								var vgs = from vg in module.ValueGroups
										  where vg.Name.Equals(bf.ValuesKey, StringComparison.CurrentCultureIgnoreCase)
										  select vg;

								if (vgs.Count() > 0)
									bf.Values = vgs.First();
							}
						}
					}
				}
				return module;
			}
			catch (InvalidOperationException)
			{
				return null;
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		private static void ParseMemory(XElement root, Device dev)
		{
			// Assigned before the early returns, so the list is never null after this call;
			// GetAddressSpace iterates it.
			dev.AddressSpaces = new List<IAddressSpace>();

			var devices = root.Element("devices");
			if (devices == null)
				return;

			var devicesDevice = devices.Element("device");
			if (devicesDevice == null)
				return;

			var memory = devicesDevice.Element("address-spaces");
			if (memory == null)
				return;

			// Every child of address-spaces becomes one space, whatever its tag.
			foreach (var element in memory.Elements())
			{
				var addrSpc = new AddressSpace()
					{
						Start = ParseLib.ParseUInt64Attribute(element.Attribute("start")),
						Size = ParseLib.ParseUInt64Attribute(element.Attribute("size")),
						Name = ParseLib.ParseStringAttribute(element.Attribute("name")),
						Id = ParseLib.ParseStringAttribute(element.Attribute("id"))
					};

				string sEndianness = ParseLib.ParseStringAttribute(element.Attribute("endianness"));

				// Only "big", in any letter case, selects big-endian; a missing or different value
				// means little-endian.
				if (!string.IsNullOrEmpty(sEndianness) && sEndianness.Equals("big", StringComparison.CurrentCultureIgnoreCase))
					addrSpc.IsLittleEndian = false;
				else
					addrSpc.IsLittleEndian = true;

				addrSpc.MemorySegments = new List<IMemorySegment>();
				
				foreach (var memorySeg in element.Elements("memory-segment"))
				{
					var memseg = new MemorySegment()
						{
							Start = ParseLib.ParseUInt64Attribute(memorySeg.Attribute("start")),
						    Size = ParseLib.ParseUInt64Attribute(memorySeg.Attribute("size")),
						    MirrorMask = ParseLib.ParseUInt64Attribute(memorySeg.Attribute("mirror-mask")),
						    Name = ParseLib.ParseStringAttribute(memorySeg.Attribute("name")),
						    Type = ParseLib.ParseStringAttribute(memorySeg.Attribute("type")),
						    Wordsize = ParseLib.ParseIntAttribute(memorySeg.Attribute("wordsize")),
						    PageSize = ParseLib.ParseIntAttribute(memorySeg.Attribute("pagesize")),
						    Caption = ParseLib.ParseStringAttribute(memorySeg.Attribute("caption")),
						    IsExternal = ParseLib.ParseBooleanAttribute(memorySeg.Attribute("external"))
						};

					addrSpc.MemorySegments.Add(memseg);

					string[] addressSpacesToIgnoreArray = { "EEPROM", "FUSES", "LOCKBITS", "PROD_SIGNATURES", "SIGNATURES", "USER_SIGNATURES" };

					// For the data space of devices with this architecture string, a segment with
					// one of these names is also published as its own address space. E.g. a
					// segment "EEPROM" of size 0x100 yields a space and a segment that both start
					// at 0 with size 0x100, the space named "eeprom"; the original segment also
					// stays in the data space at its own start.
					if (dev.Architecture == "AVR8X" && addrSpc.Name == "data" && (addressSpacesToIgnoreArray.FirstOrDefault(seg => seg == memseg.Name) != null))
					{
						var addressSpace = new AddressSpace()
							{
								Start = 0,
								Size = ParseLib.ParseUInt64Attribute(memorySeg.Attribute("size")),
								Name = ParseLib.ParseStringAttribute(memorySeg.Attribute("name")).ToLower(),
								Id = ParseLib.ParseStringAttribute(memorySeg.Attribute("name")).ToLower(),
								IsLittleEndian = true
							};

						var segment  = new MemorySegment()
							{
								Start = 0,
								Size = ParseLib.ParseUInt64Attribute(memorySeg.Attribute("size")),
								MirrorMask = ParseLib.ParseUInt64Attribute(memorySeg.Attribute("mirror-mask")),
								Name = ParseLib.ParseStringAttribute(memorySeg.Attribute("name")),
								Type = ParseLib.ParseStringAttribute(memorySeg.Attribute("type")),
								Wordsize = ParseLib.ParseIntAttribute(memorySeg.Attribute("wordsize")),
								PageSize = ParseLib.ParseIntAttribute(memorySeg.Attribute("pagesize")),
								Caption = ParseLib.ParseStringAttribute(memorySeg.Attribute("caption"))
							};

							addressSpace.MemorySegments = new List<IMemorySegment>();
							addressSpace.MemorySegments.Add(segment);
							// Added while the data space's segments are still being read, and the
							// data space itself is added only after its loop, so these spaces come
							// before their parent in AddressSpaces.
							dev.AddressSpaces.Add(addressSpace);
					}
				}

				dev.AddressSpaces.Add(addrSpc);
			}
		}

		private static void ParseInterfaces(XElement root, Device dev)
		{
			// Same early-return pattern: the list is empty when the interfaces element is absent.
			dev.Interfaces = new List<IToolDeviceInterface>();
			var devices = root.Element("devices");
			if (devices == null)
				return;

			var devicesDevice = devices.Element("device");
			if (devicesDevice == null)
				return;

			var ifces = devicesDevice.Element("interfaces");
			if (ifces == null)
				return;

			foreach (var element in ifces.Elements("interface"))
			{
				var ifce = new ToolDeviceInterface()
					{
						Name = ParseLib.ParseStringAttribute(element.Attribute("name"))
					};
				// The interface checks its own type string; an unknown type is reported and that
				// interface is dropped, while the loop continues with the next one.
				ifce.SetType(ParseLib.ParseStringAttribute(element.Attribute("type")));

				if (ifce.IsTypeValid())
					dev.Interfaces.Add(ifce);
				else
				{
					string sMsg = string.Format("Unknown interface specified in '{0}' device description file.", dev.Name);
					ATServiceProvider.StatusService.ReportStatus(new Status(40000, StatusSeverity.Error, sMsg));
				}
			}
		}

		#endregion

		#region Level Two Elements

		/// <summary>
		/// Works in two passes: first each register-group child is built with its modes and
		/// registers, and its nested register-group references are remembered; then each reference
		/// is expanded into copies of the named top-level group, so a reference may name a group
		/// that appears later in the XML.
		/// </summary>
		private static IList<IRegisterGroup> ParseRegisterGroups(XElement root, Dictionary<string, string> paramDict = null)
		{
			// we also have to parse register-group-ref's, because the module(s) are placed at the end of the file. Never trust the XML format, if one file changes...

			var resultList = new List<IRegisterGroup>();
			// Keyed by group object, so groups with the same name each keep their own reference
			// list even though only the first reaches resultList.
			var dictChildren = new Dictionary<RegisterGroup, List<XElement>>(); // only holds register-group-ref elements

			foreach (var regGrp in root.Elements("register-group"))
			{
				string sCaption = ParseLib.ParseStringAttribute(regGrp.Attribute("caption"));
				string sName = ParseLib.ParseStringAttribute(regGrp.Attribute("name"));
				uint size = (uint)ParseLib.ParseUInt64Attribute(regGrp.Attribute("size"));

				var rgItem = new RegisterGroup
								 {
									 Name = sName,
									 Caption = sCaption,
									 Size = size
								 };

				foreach (var mode in regGrp.Elements("mode"))
				{
					var item = new Mode
					{
						Name = ParseLib.ParseStringAttribute(mode.Attribute("name")),
						Caption = ParseLib.ParseStringAttribute(mode.Attribute("caption")),
						Qualifier = ParseLib.ParseStringAttribute(mode.Attribute("qualifier")),
						QualifierValue = ParseLib.ParseStringAttribute(mode.Attribute("value")),
						QualifierMask = ParseLib.ParseStringAttribute(mode.Attribute("mask"))
					};

					rgItem.Modes.Add(item);
				}

				foreach (var reg in regGrp.Elements("register"))
				{
					// A missing or zero count yields one register; larger counts expand it into an
					// array.
					int count = Math.Max(ParseLib.ParseIntAttribute(reg.Attribute("count")), 1);

					for (int i = 0; i < count; ++i)
					{
						string sRegName = ParseLib.ParseStringAttribute(reg.Attribute("name"));
						uint regOffset = (uint)ParseLib.ParseUInt64Attribute(reg.Attribute("offset"));
						// Size is at least 1, so array offsets always advance.
						uint regSize = Math.Max((uint)ParseLib.ParseIntAttribute(reg.Attribute("size")), 1);

						// E.g. name "R", offset 0x10, size 2 and count 3 give R0 at 0x10, R1 at
						// 0x12 and R2 at 0x14; with count 1 the name and offset stay as written.
						if (count > 1)
						{
							sRegName += i.ToString();
							regOffset += (uint)(i * regSize);
						}

						// Space-separated mode names are resolved against this group's modes,
						// which were read above; a name with no matching mode contributes nothing.
						var modes = ParseLib.ParseStringAttribute(reg.Attribute("modes")).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
							.SelectMany<string, IMode>(modeName => rgItem.Modes.Where<IMode>(m => m.Name == modeName)).Where(mode => (mode != null)).ToList();

						var item = new Register
						{
							Text = ParseLib.ParseStringAttribute(reg.Attribute("caption")),
							Name = sRegName,
							Offset = regOffset,
							Size = regSize,
							Modes = modes
						};

						// Compared case-insensitively: "r" is read-only, "w" write-only, empty is
						// undefined, and any other text, such as "rw", is read-write.
						string sRw = ParseLib.ParseStringAttribute(reg.Attribute("rw"));
						if (string.IsNullOrEmpty(sRw))
							item.ReadWrite = EnumReadWrite.Undefined;
						else if (sRw.ToLower() == "r")
							item.ReadWrite = EnumReadWrite.ReadOnly;
						else if (sRw.ToLower() == "w")
							item.ReadWrite = EnumReadWrite.WriteOnly;
						else
							item.ReadWrite = EnumReadWrite.ReadWrite;

						item.Bitfields = new List<IBitfield>();
						foreach (var bitField in reg.Elements("bitfield"))
						{
							var bitfield = new Bitfield
							{
								Name = ParseLib.ParseStringAttribute(bitField.Attribute("name")),
								Caption = ParseLib.ParseStringAttribute(bitField.Attribute("caption")),
								Mask = (uint)ParseLib.ParseUInt64Attribute(bitField.Attribute("mask")),
								ValuesKey = ParseLib.ParseStringAttribute(bitField.Attribute("values"))
							};

							item.Bitfields.Add(bitfield);
						}

						rgItem.Registers.Add(item);
					}
				}

				// put parent in elements list
				var elementChildren = new List<XElement>(regGrp.Elements("register-group"));
				dictChildren[rgItem] = elementChildren;

				// The first group with a given name wins; later groups with that name are left out
				// of the result.
				if (resultList.All(e => e.Name != rgItem.Name))
					resultList.Add(rgItem);
			}

			// replace register-group-refs
			foreach (var parentAndChildren in dictChildren)
			{
				var childParent = parentAndChildren.Key;
				var childElems = parentAndChildren.Value;
				foreach (var rgRef in childElems)
				{
					int count = ParseLib.ParseIntAttribute(rgRef.Attribute("count"));
					string sCountParam = ParseLib.ParseStringAttribute(rgRef.Attribute("count-param"));
					string sNameInModule = ParseLib.ParseStringAttribute(rgRef.Attribute("name-in-module"));
					string sCaption = ParseLib.ParseStringAttribute(rgRef.Attribute("caption"));
					uint offset = (uint)ParseLib.ParseIntAttribute(rgRef.Attribute("offset"));

					if (!string.IsNullOrEmpty(sNameInModule))
					{
						// take parameter count if possible

						if (!string.IsNullOrEmpty(sCountParam) && paramDict != null && paramDict.ContainsKey(sCountParam))
						{
							count = ParseLib.ParseNumber(paramDict[sCountParam]);
						}

						try
						{
							// resultList holds unique names, so Single fails only when no group
							// has this name; the catch then writes the exception to the console
							// and skips this reference.
							var child = resultList.Single(e => e.Name == sNameInModule);
							int iter = 0;

							// The do-while always makes at least one copy, even when count is zero
							// or negative. Copies sit back to back: with offset 0x20, a group size
							// of 0x10 and count 2 they land at 0x20 and 0x30 and, without a
							// caption, get the suffixes [0] and [1]; with a caption every copy
							// takes that caption as its name.
							do
							{
								var cItem = new RegisterGroup(child);
								cItem.Address = offset;
								offset += cItem.Size;

								if (string.IsNullOrEmpty(sCaption))
									cItem.Name = cItem.Name + string.Format("[{0}]", iter);
								else
									cItem.Name = sCaption;

								childParent.RegisterGroups.Add(cItem);
								iter++;
							} while (--count > 0);
						}
						catch (InvalidOperationException exc)
						{
							Console.WriteLine(exc);
						}
					}
				}
			}

			return resultList;
		}

		/// <summary>
		/// Recurses into nested property-groups and always returns a list, empty when the element
		/// has none.
		/// </summary>
		private static IList<IPropertyGroup> GetPropertyGroups(XElement element)
		{
			var resultList = new List<IPropertyGroup>();

			var propertyGroups = element.Element("property-groups");
			if (propertyGroups == null)
				return resultList;

			foreach (var propGroup in propertyGroups.Elements("property-group"))
			{
				var propertyGroup = new PropertyGroup
				{
					Name = ParseLib.ParseStringAttribute(propGroup.Attribute("name")),
					Properties = new List<IProperty>()
				};

				foreach (var prop in propGroup.Elements("property"))
				{
					var property = new Property()
					{
						Name = ParseLib.ParseStringAttribute(prop.Attribute("name")),
						Value = ParseLib.ParseStringAttribute(prop.Attribute("value"))
					};
					propertyGroup.Properties.Add(property);
				}

				propertyGroup.PropertyGroups = GetPropertyGroups(propGroup);

				resultList.Add(propertyGroup);
			}

			return resultList;
		}

		private static IList<IValueGroup> GetValueGroups(XElement element)
		{
			var resultList = new List<IValueGroup>();

			// Value groups are read only from direct children of the given element.
			foreach (var valuegroup in element.Elements("value-group"))
			{
				string sName = ParseLib.ParseStringAttribute(valuegroup.Attribute("name"));
				string sCaption = ParseLib.ParseStringAttribute(valuegroup.Attribute("caption"));

				// The caption falls back to the name, for groups and for values alike.
				if (string.IsNullOrEmpty(sCaption))
					sCaption = sName;

				var group = new ValueGroup
				{
					Caption = sCaption,
					Name = sName,
					Value = new List<IValue>()
				};

				foreach (var value in valuegroup.Elements("value"))
				{
					string sValueCaption = ParseLib.ParseStringAttribute(value.Attribute("caption"));
					string sValueName = ParseLib.ParseStringAttribute(value.Attribute("name"));

					if (string.IsNullOrEmpty(sValueCaption))
						sValueCaption = sValueName;

					var item = new Value
					{
						Caption = sValueCaption,
						Name = sValueName,
						Content = ParseLib.ParseIntAttribute(value.Attribute("value"))
					};

					group.Value.Add(item);
				}
				resultList.Add(group);
			}

			return resultList;
		}

		/// <summary>
		/// Ordinal match on Id; the first match wins, and null means that no space has this id.
		/// </summary>
		private static IAddressSpace GetAddressSpace(Device dev, string id)
		{
			foreach (var addrSpace in dev.AddressSpaces)
			{
				if (addrSpace.Id != null && addrSpace.Id.Equals(id))
					return addrSpace;
			}
			return null;
		}

		/// <summary>
		/// The same first-match ordinal search over the device's modules by name; Modules must
		/// already be set.
		/// </summary>
		private static Module GetModule(Device dev, string name)
		{
			foreach (var mod in dev.Modules)
			{
				if (mod.Name != null && mod.Name.Equals(name))
					return mod;
			}
			return null;
		}

		/// <summary>
		/// The same first-match search over the device's peripherals by name.
		/// </summary>
		private static IPeripheral GetPeripheral(Device dev, string name)
		{
			foreach (var per in dev.Peripherals)
			{
				if (per.Name != null && per.Name.Equals(name))
					return per;
			}
			return null;
		}

		#endregion

		#region Misc

		/// <summary>
		/// Forwards to the shared status service.
		/// </summary>
		private static void ReportStatus(IStatus status)
		{
			ATServiceProvider.StatusService.ReportStatus(status);
		}
		#endregion
	}
}
