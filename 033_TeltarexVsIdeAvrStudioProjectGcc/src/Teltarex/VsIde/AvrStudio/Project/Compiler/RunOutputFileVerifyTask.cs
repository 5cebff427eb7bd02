/*
 * Runs after a build and reports how much flash, data and EEPROM memory the built executable uses.
 * Execute first gives up with failure if the Visual Studio error list already holds entries, and
 * succeeds at once for output types other than an executable. It then resolves the device by name
 * and reads per-section byte counts from the toolchain for
 * Directory\Configuration\OutputFileName+OutputFileExtension. VerifyOutputFileSize turns those
 * counts into percentages of the device's memory sizes through the Get*Information helpers. A
 * flash or data overflow is logged as an error that fails the task, except on ARM devices, where
 * it is logged as a warning. The helpers read _device, which is set only by Execute, so they
 * report nothing until Execute has resolved a device.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Microsoft.VisualStudio.Shell;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using System.IO;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.Compiler 
{
    public class RunOutputFileVerifyTask : Task, ICancelableTask
    {
        /// <summary>
        /// Filled lazily by the Toolchain getter or directly through its internal setter.
        /// </summary>
        private	IToolchain _toolchain = null;
        /// <summary>
        /// Stays null when the device service is missing, and every Get*Information method then
        /// returns false.
        /// </summary>
        private IDevice _device;
        
        public string OutputType { get; set; }
        public string OutputFileName { get; set; }
        public string OutputFileExtension { get; set; }

        public string Language { get; set; }
        public string ToolchainFlavour { get; set; }
        public string ToolchainName { get; set; }
       
        public string Configuration { get; set; }
        public string Directory { get; set; }
        public string AvrDevice { get; set; }
        public string Project { get; set; }
        public string ToolchainSettings { get; set; }
        
       
        public IToolchain Toolchain
        {
            // The toolchain is looked up by ToolchainName and ToolchainFlavour on first access; if
            // the service is missing, the field stays null and the lookup is retried on the next
            // access.
            get
            {
                if (_toolchain == null)
                {
                    IToolchainService toolchainService = ATServiceProvider.ToolchainService;
                    if (toolchainService != null)
                    {
                        _toolchain = toolchainService.GetToolchain(ToolchainName,ToolchainFlavour);
                    }
                }

                return _toolchain;
            }
            internal set { _toolchain = value; }
        }
              
        /// <summary>
        /// Creates an ErrorListProvider with a fixed provider name and GUID and returns true when
        /// it already holds any task.
        /// </summary>
        private bool VerifyAreThereAnyErrors()
        {
            //additional check, if there was any dynamic errors
            ErrorListProvider errorListProvider = new ErrorListProvider(ATServiceProvider.GetServiceProvider())
            {
                ProviderName = "Errors/Warnings",
                ProviderGuid = new Guid( "E7DD0405-648C-4516-B646-158A65962D0E" )
            };
            
            if((errorListProvider != null) && (errorListProvider.Tasks.Count > 0))
            {
                //there was an dynamic error being reported, hence exit now
                return true;
            }
            return false;
        }

        public override bool Execute()
        {
            try
            {
                // Returning false here fails the task before any file is read.
                if(VerifyAreThereAnyErrors())
                {                    
                    return false;//there is an error, skip outputfile verify task
                }          

                // The check compares exact strings against the enum member's name, so any other
                // output type counts as success with no size report.
                if (!this.OutputType.Equals(BuildOutputArtifactType.Executable.ToString()))
                {                    
                    return true;
                }

                IDeviceInfoService deviceInfoService = ATServiceProvider.DeviceService;
                if (deviceInfoService != null)
                    _device = deviceInfoService.GetDeviceFromName(AvrDevice);

                // For example, a Directory of C:\Proj, a Configuration of Debug, an OutputFileName
                // of App and an extension of .elf give C:\Proj\Debug\App.elf.
                string outputFilePath = Path.Combine(Path.Combine(Directory, Configuration), OutputFileName + OutputFileExtension);
                if(File.Exists(outputFilePath))
                {
                    _toolchain = Toolchain;
                    // The helpers look for the keys "flash", "ram" and "eeprom" in this
                    // dictionary; an empty dictionary logs nothing and still returns true.
                    Dictionary<string, ulong> memoryUsages = _toolchain.GetMemoryUsage(outputFilePath);
                    if(memoryUsages.Any())
                    {
                        string memoryUsageOutputText;
                        bool isMemoryOverflow;
                        VerifyOutputFileSize(memoryUsages,out isMemoryOverflow, out memoryUsageOutputText);
                        if(isMemoryOverflow)
                        {
                            // _device is non-null here, because an overflow can only be flagged by
                            // a helper that found the device.
                            if(deviceInfoService != null && deviceInfoService.GetPlatform(_device.Name) == Platforms.ARM)
                            {
                                Log.LogWarning("", "", "", this.Project, 0, 0, 0, 0, memoryUsageOutputText);
                                return true;
                            }
                            else
                            {
                                // The project name is used as the file of the error, with all
                                // positions set to zero, and returning false fails the build.
                                Log.LogError("", "", "", this.Project, 0, 0, 0, 0, memoryUsageOutputText);
                                return false; //memory overflow, Error
                            }
                        }
                        else
                        {
                            Log.LogMessage(MessageImportance.Normal, memoryUsageOutputText);
                        }
                    }                    
                }
                else
                {
                    Log.LogMessage(MessageImportance.Normal, "\n\t\tDisplay Output File Size Skipped due to : Output File not found");
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception, including a failed toolchain or enum lookup, is reported as a
                // skipped size display, and the task still succeeds.
                this.Log.LogMessage("\n\t\tDisplay Output File Size Skipped due to : " + e.Message);
                return true;
            }
        }
        public void Cancel()
        {
		// There is nothing to cancel
        }

        /// <summary>
        /// Returns false and leaves the percentage at -1 when the "flash" key is missing, no device
        /// was resolved, or the device reports a size of zero. For example, 3000 bytes used of 8192
        /// gives about 36.6 percent, and isExceeded is set only when the result is above 100.
        /// </summary>
        public bool GetFlashInformation(Dictionary<string, ulong> memoryUsages, out float flashUsagePercentage, out bool isExceeded)
        {
            //-1 indicates invalid data, further calling the function to check return value.
            flashUsagePercentage = -1;
            isExceeded = false;
            ulong flashUsageCount;
            if (memoryUsages.TryGetValue("flash", out flashUsageCount))
            {
                if (_device != null)
                {
                    float flashMemorySize = (float)_device.GetMemorySize("flash");
                    float flashUsage = (float)flashUsageCount;
                    if (flashMemorySize > 0)
                    {
                        flashUsagePercentage = (flashUsage / flashMemorySize) * 100.0f;
                        isExceeded = flashUsagePercentage > 100.0f;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// AVR32 devices always return false. The divisor starts as the device's "data" size. On
        /// AVR8 it is replaced by the "ram" size when the external-RAM overflow option is set. On
        /// ARM it is increased by the configured external RAM size, so 32768 plus "0x10000" gives
        /// 98304.
        /// </summary>
        public bool GetSramInformation(Dictionary<string, ulong> memoryUsages, out float sramUsagePercentage, out bool isExceeded)
        {
            //-1 indicates invalid data, further calling the function to check return value.
            sramUsagePercentage = -1;
            isExceeded = false;
            ulong sramUsageCount;
            if (memoryUsages.TryGetValue("ram", out sramUsageCount))
            {
                if (_device != null)
                {
                    IDeviceInfoService deviceInfoService = ATServiceProvider.DeviceService;
                    var platform = default(Platforms);
                    if(deviceInfoService!= null)
                    {
                        platform = deviceInfoService.GetPlatform(_device.Name);
                        if(platform == Platforms.AVR32)
                            return false;
                    }
                    // The toolchain options are built through the C interface when Language equals
                    // "C" and through the C++ interface for any other language.
                    var params1 = Language == global::ObvaFen.Extensibility.Toolchain.Language.C.ToString() ? (Toolchain as ICCompilerToolchain).CreateProjectToolchainOptions(ToolchainSettings, AvrDevice) : (Toolchain as ICppCompilerToolchain).CreateProjectToolchainOptions(ToolchainSettings, AvrDevice);

                    bool isExternalmemoryused = false;
                    isExternalmemoryused = IsExternalMamoryUsed(params1,platform);

                    float dataMemorySize = (float)_device.GetMemorySize("data");
                    if ((platform == Platforms.AVR8)&&(isExternalmemoryused))
                        dataMemorySize = (float)_device.GetMemorySize("ram");

                    if ((platform == Platforms.ARM) && (isExternalmemoryused))
                        dataMemorySize += getExternalMamorySize(params1, platform);

                    float dataUsage = (float)sramUsageCount;
                    if (dataMemorySize > 0)
                    {
                        sramUsagePercentage = (dataUsage / dataMemorySize) * 100.0f;
                        isExceeded = sramUsagePercentage > 100.0f;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the language-specific ExternalRAM linker setting, strips "0x" and parses the rest
        /// as hex, so "0x10000" gives 65536. It returns 0 for non-ARM platforms or when the setting
        /// is empty.
        /// </summary>
        float getExternalMamorySize(ProjectToolchainOptions ptc, Platforms deviceFamilyType)
        {
            if (deviceFamilyType == Platforms.ARM)
            {
                var internalTable = ptc.Linker.OtherProperties;
                string externalMemorySize = Language == global::ObvaFen.Extensibility.Toolchain.Language.C.ToString() ? getProjectProperties(internalTable,"armgcc.linker.memorysettings.ExternalRAM") : getProjectProperties(internalTable, "armgcccpp.linker.memorysettings.ExternalRAM");

                if (!string.IsNullOrEmpty(externalMemorySize))
                {
                    return (long.Parse(externalMemorySize.Replace("0x", ""), NumberStyles.HexNumber));
                }
            }
            return 0;
        }

        /// <summary>
        /// On AVR8 the answer is the boolean common option for external RAM overflow. On ARM it is
        /// whether the ExternalRAM linker setting is non-empty. Other platforms and null options
        /// return false.
        /// </summary>
        bool IsExternalMamoryUsed(ProjectToolchainOptions ptc, Platforms deviceFamilyType)
        {
            if (ptc != null)
            {
                if (deviceFamilyType == Platforms.AVR8)
                {
                    // CommonOptions is copied into a dictionary of IList values so that the same
                    // lookup helper can serve both the common and the linker tables.
                    IDictionary<string, IList<string>> dic = ptc.CommonOptions.ToDictionary(item => item.Key, item => (IList<string>)item.Value);
                    return Language == global::ObvaFen.Extensibility.Toolchain.Language.C.ToString() ? GetBooleanState(getProjectProperties(dic, "avrgcc.common.ExternalRamMemOvflw")) : GetBooleanState(getProjectProperties(dic, "avrgcccpp.common.ExternalRamMemOvflw"));
                }
                else if (deviceFamilyType == Platforms.ARM)
                {
                    var internaltable = ptc.Linker.OtherProperties;
                    string externalMemorySize = Language == global::ObvaFen.Extensibility.Toolchain.Language.C.ToString() ? getProjectProperties(internaltable, "armgcc.linker.memorysettings.ExternalRAM") : getProjectProperties(internaltable, "armgcccpp.linker.memorysettings.ExternalRAM");

                    return !string.IsNullOrEmpty(externalMemorySize);
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the first value stored under the key, or an empty string when the dictionary is
        /// null, the key is absent or the list is empty.
        /// </summary>
        static string getProjectProperties(IDictionary<string, IList<string>> dic, string key)
        {
            if (dic != null && dic.ContainsKey(key))
            {
                IList<string> values = dic[key];
                if (values.Count > 0)
                    return values.FirstOrDefault();
            }
            return string.Empty;
        }
        /// <summary>
        /// Convert.ToBoolean accepts "true" or "false" in any letter case. Empty or other text
        /// raises a FormatException, which is turned into false.
        /// </summary>
        bool GetBooleanState(string str)
        {
            try
            {
                return Convert.ToBoolean(str);
            }
            catch (FormatException ) { }
            return false;
        }
        /// <summary>
        /// EEPROM is reported only when its usage is non-zero, so a program that uses no EEPROM
        /// gets no EEPROM line rather than a 0 percent line.
        /// </summary>
        public bool GetEepromInformation(Dictionary<string, ulong> memoryUsages, out float eepromUsagePercentage, out bool isExceeded)
        {
            //-1 indicates invalid data, further calling the function to check return value.
            eepromUsagePercentage = -1;
            isExceeded = false;
            ulong eepromUsageCount = 0;
            if (memoryUsages.TryGetValue("eeprom", out eepromUsageCount))
            {
                //return true only if eeprom is used
                if ((_device != null) && (eepromUsageCount != 0))
                {
                    float eepromMemorySize = (float)_device.GetMemorySize("eeprom");
                    float eepromUsage = (float)eepromUsageCount;
                    if (eepromMemorySize > 0)
                    {
                        eepromUsagePercentage = (eepromUsage / eepromMemorySize) * 100.0f;
                        isExceeded = eepromUsagePercentage > 100.0f;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The flash line starts the text, and the data and EEPROM lines are appended with leading
        /// newlines. Percentages use one decimal place in the current culture. Execute ignores the
        /// boolean result and relies only on isMemoryOverflow and the text.
        /// </summary>
        private bool VerifyOutputFileSize(Dictionary<string, ulong> memoryUsages, out bool isMemoryOverflow, out string memoryUsageOutputText)
        {
            memoryUsageOutputText = string.Empty;
            isMemoryOverflow = false;
            float flashUsagePercentage = -1f;
            bool isExceeded1 = false;
            float sramUsagePercentage = -1f;
            bool isExceeded2 = false;
            float eepromUsagePercentage = 0f;
            bool isExceeded3 = false;

            if (GetFlashInformation(memoryUsages, out flashUsagePercentage, out isExceeded1))
            {
                ulong flashusage = 0;
                memoryUsages.TryGetValue("flash", out flashusage);
                memoryUsageOutputText = "\t\tProgram Memory Usage \t:\t" + flashusage + " bytes" + "   " + string.Format("{0:0.0}", flashUsagePercentage) + " % Full";
                if(isExceeded1)
                {
                    memoryUsageOutputText += "\t(Memory Overflow)";
                }
            }
            if (GetSramInformation(memoryUsages, out sramUsagePercentage, out isExceeded2))
            {
                ulong sramusage = 0;
                memoryUsages.TryGetValue("ram", out sramusage);
                memoryUsageOutputText += "\n\t\t\t\tData Memory Usage \t\t:\t" + sramusage + " bytes" + "   " + string.Format("{0:0.0}", sramUsagePercentage) + " % Full";
                memoryUsageOutputText += "\n\t\t\t\tWarning: Memory Usage estimation may not be accurate if there are sections other than .text sections in ELF file";
                if (isExceeded2)
                {
                    memoryUsageOutputText += "\t(Memory Overflow)";
                }
            }


            if (GetEepromInformation(memoryUsages, out eepromUsagePercentage, out isExceeded3))
            {
                ulong eepromusage = 0;
                memoryUsages.TryGetValue("eeprom", out eepromusage);
                memoryUsageOutputText += "\n\t\t\t\tEEPROM Memory Usage \t:\t" + eepromusage + " bytes" + "   " + string.Format("{0:0.0}", eepromUsagePercentage) + " % Full";
                if (isExceeded3)
                {
                    memoryUsageOutputText += "\t(Memory Overflow)";
                }
            }
            // No helper succeeded, for example because no device was resolved, so a fixed notice
            // replaces the report and Execute logs it as a normal message.
            if (memoryUsageOutputText == string.Empty)
            {
                memoryUsageOutputText = "\n\t\tUnable to Calculate Memory usage ";
                return false;
            }
            // An EEPROM overflow only marks its own line and does not set isMemoryOverflow.
            if (isExceeded1 || isExceeded2 )
            {
                isMemoryOverflow = true;
            }
            return true;
        }
    }
}
