/*
 * Adapts a pack manager device to the IDeviceSummary view. Each property computes its value from
 * the wrapped device on first read and caches it in a backing field, and the memory figures
 * delegate to DeviceMemory. Processor, prerequisite and book entries are mapped from the wrapper's
 * types into the service's own types, and the speed and architecture come from the first
 * processor.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using TeltarexPackManagerWrapper;
using IProcessor = ObvaFen.Services.Device.IProcessor;

namespace Teltarex.VsIde.ObvaFen.PackManagerService.DeviceManager
{
    internal class DeviceSummary : IDeviceSummary
    {
        private readonly IDevice _device;
        /// <summary>
        /// Built from the device's property list on the first GetProperty call and reused
        /// afterwards.
        /// </summary>
        private Dictionary<string,string> _propertyDictionary;
        /// <summary>
        /// These three fields cache LINQ Select queries, which are deferred: each enumeration
        /// re-reads the device lists and creates new objects. The cache saves building the query,
        /// not the mapping.
        /// </summary>
        private IEnumerable<IProcessor> _processors;
        private IEnumerable<IDevicePrerequisite> _devicePrerequisites;
        private IEnumerable<IDeviceBook> _deviceBooks;
        private string _name;
        private string _family;
        private string _architecture;
        private string _vcc;
        private string _subFamily;
        private NumericString _progMemory;
        private NumericString _dataMemory;
        private NumericString _eeprom;
        private NumericString _speed;

        public DeviceSummary(IDevice device)
        {
            _device = device;
        }

        public string Name
        {
            // The ?? caching only holds for non-null results, so if the device returns null the
            // getter asks the device again on each read.
            get { return _name ?? (_name = GetDeviceName()); }
        }

        public NumericString ProgMemory
        {
            get { return _progMemory ?? (_progMemory = new NumericString(GetProgramMemory()));  }
        }

        public NumericString DataMemory
        {
            get { return _dataMemory ?? (_dataMemory = new NumericString(GetDataMemory())); }
        }

        public NumericString Eeprom
        {
            get { return _eeprom ?? (_eeprom = new NumericString(GetEeprom())); }
        }

        public NumericString Speed
        {
            get { return _speed ?? (_speed = new NumericString(GetSpeed())); }
        }

        public string Vcc
        {
            get { return _vcc ?? (_vcc = GetVcc()); }
        }

        public string Family
        {
            get { return _family ?? (_family = GetFamilyName()); }
        }

        public string Architecture
        {
            get { return _architecture ?? (_architecture = GetCoreName()); }
        }

        public string Subfamily
        {
            get { return _subFamily ?? (_subFamily = GetSubfamily()); }
        }

        public IEnumerable<IProcessor> Processors
        {
            get { return _processors ?? (_processors = GetProcessors()); }
        }

        public IEnumerable<IDeviceBook> DeviceBooks
        {
            get { return _deviceBooks ?? (_deviceBooks = GetDeviceBooks()); }
        }

        /// <summary>
        /// Unknown names return an empty string rather than throwing, so a caller cannot tell a
        /// missing property from one whose value is empty.
        /// </summary>
        public string GetProperty(string propertyName)
        {
            if (_propertyDictionary == null)
            {
                _propertyDictionary = GetPropertyDictionary();
            }
            if (!_propertyDictionary.ContainsKey(propertyName))
            {
                return string.Empty;
            }
            return _propertyDictionary[propertyName];
        }


        private Dictionary<string, string> GetPropertyDictionary()
        {
            // ToDictionary throws ArgumentException if two properties share a name, and that
            // surfaces on the first GetProperty call.
            return _device.GetAtPropertyList().ToDictionary(property => property.Name, property => property.Value);
        }

        public IEnumerable<IDevicePrerequisite> DevicePrerequisites
        {
            get { return _devicePrerequisites ?? (_devicePrerequisites = GetDevicePrerequisites()); }
        }

        private IEnumerable<IDevicePrerequisite> GetDevicePrerequisites()
        {
            // A null prerequisite list yields an empty sequence, so the result is not null.
            return (_device.GetAtPrerequisiteList() ?? Enumerable.Empty<AtPrerequisite>()).Select(prereq => new DevicePrerequisite()
            {
                Component = prereq.Component,
                Context = prereq.Context,
                Msi = prereq.MsiGuid,
                Vsix = prereq.VsixGuid,
                Pack = prereq.PackName,
                ProcessName = prereq.ProcessorName,
                TCompiler = prereq.Tcompiler,
                Version = prereq.Version
            });
        }

        private string GetSubfamily()
        {
            return _device.SubFamilyName;
        }

        private IEnumerable<IProcessor> GetProcessors()
        {
            // A null device or a null processor list gives an empty sequence; when a list exists,
            // GetProccessorList is called twice.
            return (_device == null || _device.GetProccessorList() == null ? Enumerable.Empty<TeltarexPackManagerWrapper.IProcessor>() : _device.GetProccessorList()).Select(processor => new Processor()
            {
                Name = processor.ProcessorName,
                Vendor = processor.Vendor,
                Core = processor.Core,
                Endian = processor.Endian,
                Fpu = processor.FPU,
                Mpu = processor.MPU,
                Tz = processor.TZ,
                Dsp = processor.DSP,
                Clock = processor.Clock
            });
        }

        private string GetCoreName()
        {
            // The architecture is the first processor's core, or empty when there is none; Any and
            // ElementAt each re-run the deferred Processors query.
            return !Processors.Any() ? string.Empty : Processors.ElementAt(0).Core;
        }

        private string GetDeviceName()
        {
            return _device.Name;
        }

        private string GetFamilyName()
        {
            return _device.FamilyName;
        }

        private string GetProgramMemory()
        {
            return PackManagerService.DeviceMemory.GetProgramMemory(_device);
        }

        private string GetDataMemory()
        {
            return PackManagerService.DeviceMemory.GetDataMemory(_device);
        }

        private string GetEeprom()
        {
            return PackManagerService.DeviceMemory.GetEeprom(_device);
        }

        /// <summary>
        /// Divides the first processor's clock by 1,000,000 and keeps the whole part: "16000000"
        /// gives "16", and "8500000" gives "8" because integer division truncates. A missing or
        /// non-numeric clock, or one beyond the int range, gives "N/A".
        /// </summary>
        private string GetSpeed()
        {
            string max = GetClockString();
            if (string.IsNullOrWhiteSpace(max))
            {
                return "N/A";
            }
            int speedVal;
            if (!int.TryParse(max, out speedVal))
            {
                return "N/A";
            }


            return (speedVal / 1000000).ToString(CultureInfo.InvariantCulture);
        }

        private string GetClockString()
        {
            if (!Processors.Any())
            {
                return null;
            }

            // Only the first processor is used; an empty or null clock gives null, which GetSpeed
            // turns into "N/A".
            IProcessor processor = Processors.First();
            if (!string.IsNullOrEmpty(processor.Clock))
            {
                return processor.Clock;
            }

            return null;
        }

        private string GetVcc()
        {
            // The supply voltage is not read from the device, so every summary reports "N/A".
            return "N/A";
        }

        private IEnumerable<IDeviceBook> GetDeviceBooks()
        {
            // Uses the same null handling as GetProcessors: a null device or a null book list
            // gives no books.
            return (_device == null || _device.GetBookList() == null ? Enumerable.Empty<IBook>() : _device.GetBookList()).Select(deviceBook => new DeviceBook()
            {
                Title = deviceBook.Title,
                Name =  deviceBook.Name
            });
        }
    }
}
