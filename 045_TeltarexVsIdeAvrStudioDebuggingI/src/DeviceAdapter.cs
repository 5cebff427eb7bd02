/*
 * Builds the peripheral and register tree for the I/O view from a device description looked up by
 * name. GetPeripheralsFromDevice walks each peripheral's register groups and keeps only those in
 * an accepted address space or with none. It turns each kept group into a RegisterGroupInstance
 * whose children are its nested groups followed by one virtual group per mode. The register width
 * is taken from the device architecture and kept in a field before the walk, and every
 * RegisterInstance built afterwards receives it. GetDeviceNameFromStartupProject reads the device
 * name from the startup project's build properties.
 */
using ObvaFen.Services;
using ObvaFen.Services.Device;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
   class DeviceAdapter
   {
      IServiceProvider m_serviceProvider;
      /// <summary>
      /// Register width in bits for the device of the latest GetPeripheralsFromDevice call; the
      /// helpers below pass it into every RegisterInstance they create.
      /// </summary>
      uint m_deviceRegisterBits;

      public DeviceAdapter(IServiceProvider sp)
      {
         m_serviceProvider = sp;
      }

      /// <summary>
      /// Returns an empty list, never null, when the name is not known. A peripheral is left out
      /// when none of its register groups has anything to show.
      /// </summary>
      public IList<Peripheral> GetPeripheralsFromDevice(String deviceName)
      {
         var result = new List<Peripheral>();
         var device = ATServiceProvider.DeviceService.GetDeviceFromName(deviceName);
         if (device == null)
         {
            return result;
         }

         // Must happen before the loop, because every register instance created below captures
         // this width.
         m_deviceRegisterBits = GetRegisterBits(device.Architecture);


         // A group whose address space is named but not in this list is skipped; a group with no
         // address space at all is kept.
         var addressSpaceFilter = new List<string>() { "base", "data", "sysreg" };
         foreach(var peripheral in device.Peripherals)
         {
            var pmv = new Peripheral(peripheral.Name, peripheral.Caption, null, peripheral.Doc, peripheral.ValueGroups);
            pmv.ValueGroups = peripheral.ValueGroups;

            foreach (var registerGroup in peripheral.RegisterGroups)
            {
               if (registerGroup.AddressSpace != null && !(addressSpaceFilter.Contains(registerGroup.AddressSpace.Name)))
               {
                  continue;
               }

               var rg = new RegisterGroupInstance(registerGroup.Name, registerGroup.Caption);
               rg.Registers = this.GetRegisters(pmv, registerGroup);
               // Real nested groups come first, then one virtual group per mode of this group.
               rg.RegisterGroups = this.GetRegistersGroups(pmv, registerGroup).Concat(this.GetVirtualModeRegistersGroups(pmv, registerGroup)).ToList();

               // Empty groups are not added, so a peripheral keeps only groups with registers or
               // child groups.
               if (rg.Registers.Count > 0 || rg.RegisterGroups.Count > 0)
               {
                  pmv.RegisterGroups.Add(rg);
               }
            }
            if (pmv.RegisterGroups != null && pmv.RegisterGroups.Count > 0)
            {
               result.Add(pmv);
            }
         }

         return result;
      }

      /// <summary>
      /// Recursive, so nested groups at any depth are built the same way as the top-level group.
      /// </summary>
      private List<RegisterGroupInstance> GetRegistersGroups(Peripheral peripheral, IRegisterGroup registerGroup)
      {
         var result = new List<RegisterGroupInstance>();
         foreach (var registerGroup2 in registerGroup.RegisterGroups)
         {
            var regGroup = new RegisterGroupInstance(registerGroup2.Name, registerGroup2.Caption);
            regGroup.Registers = this.GetRegisters(peripheral, registerGroup2);
            regGroup.RegisterGroups = this.GetRegistersGroups(peripheral, registerGroup2);
            if (regGroup.Registers.Count > 0 || registerGroup.RegisterGroups.Count > 0)
            {
               result.Add(regGroup);
            }
         }
         return result;
      }

      /// <summary>
      /// For each mode, builds a group holding the registers without modes plus the registers
      /// tagged with that mode. Example: registers A (no modes), B (mode X) and C (mode Y) under
      /// modes X and Y give group X = {A, B} and group Y = {A, C}, so A appears in both.
      /// </summary>
      List<RegisterGroupInstance> GetVirtualModeRegistersGroups(Peripheral peripheral, IRegisterGroup registerGroup)
      {
         var result = new List<RegisterGroupInstance>();
         foreach (var mode in registerGroup.Modes)
         {
            var modeRegisterInstances = this.GetModeRegisters(peripheral, registerGroup, mode).ToList();
            var noModeRegisterInstances = this.GetNoModeRegisters(peripheral, registerGroup).ToList();

            var l1 = noModeRegisterInstances.Concat(modeRegisterInstances).ToList();
            var virtualModeGroup_i = new RegisterModeInstance(mode) { Registers = l1 };
            if (virtualModeGroup_i.Registers.Count > 0 || registerGroup.RegisterGroups.Count > 0)
            {
               result.Add(virtualModeGroup_i);
            }
         }
         return result;
      }

      /// <summary>
      /// Registers with a null or empty mode list; these are shared by every mode group.
      /// </summary>
      IEnumerable<RegisterInstance> GetNoModeRegisters(Peripheral peripheral, IRegisterGroup group)
      {
         return from register in @group.Registers
                where register.Modes == null || register.Modes.Count == 0
                select new RegisterInstance(peripheral, @group, register, 0, m_deviceRegisterBits);
      }

      /// <summary>
      /// Matches the register's modes by name only.
      /// </summary>
      IEnumerable<RegisterInstance> GetModeRegisters(Peripheral peripheral, IRegisterGroup group, IMode mode)
      {
         return from register in @group.Registers
                where register.Modes != null && register.Modes.Any(m => m.Name == mode.Name)
                select new RegisterInstance(peripheral, @group, register, 0, m_deviceRegisterBits);
      }

      /// <summary>
      /// A group without an address space yields no registers here, and unnamed registers are
      /// skipped, unlike the mode groups above.
      /// </summary>
      List<RegisterInstance> GetRegisters(Peripheral peripheral, IRegisterGroup group)
      {
         var result = new List<RegisterInstance>();
         if (group.AddressSpace != null)
         {
            foreach (var register in group.Registers)
            {
               if (String.IsNullOrEmpty(register.Name))
               {
                  continue;  // Skip the registers without names
               }
               var reg_d = new RegisterInstance(peripheral, group, register, 0, m_deviceRegisterBits);
               result.Add(reg_d);
            }
         }
         return result;
      }


      /// <summary>
      /// A null or unrecognised architecture gives 8 bits; only a name containing the tested marker
      /// gives 32.
      /// </summary>
      private uint GetRegisterBits(string arch)
      {
         if (arch == null)
         {
            return 8;
         }
         if (arch.Contains("AVR32"))
         {
            return 32;
         }
         return 8;
      }

      /// <summary>
      /// Returns null when the build manager service is missing or there is no startup project.
      /// </summary>
      public string GetDeviceNameFromStartupProject()
      {
         string result = null;
         IVsSolutionBuildManager sbm = ATServiceProvider.GetService<SVsSolutionBuildManager, IVsSolutionBuildManager>();
         if (sbm != null)
         {
            IVsHierarchy hierStartupProject;
            sbm.get_StartupProject(out hierStartupProject);
            if (hierStartupProject != null)
            {
               var bps = hierStartupProject as IVsBuildPropertyStorage;
               // The empty configuration name asks for the value stored in the project file
               // independent of any build configuration.
               bps.GetPropertyValue("avrdevice", String.Empty, (uint)_PersistStorageType.PST_PROJECT_FILE, out result);
            }
         }
         return result;
      }
   }
}
