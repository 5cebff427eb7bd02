using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElfioWrapper;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using Teltarex.Programming;
using Teltarex.VsIde.AvrStudio.Debugging.Programming;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TargetCommands;
using Xunit;

namespace Tests.Programming
{
    [Collection("ATServiceProvider")]
    public class ProgrammingLogicTests
    {
        private static string Elf(byte[] flash, byte[] eeprom, byte[] signature)
        {
            string flashFile = Path.GetTempFileName(), eepromFile = Path.GetTempFileName(), elf = Path.GetTempFileName();
            File.WriteAllBytes(flashFile, flash);
            File.WriteAllBytes(eepromFile, eeprom);
            new Elfio(new TextSegmentInfo(flashFile), new EepromSegmentInfo(eepromFile), null, null,
                new DeviceSignatureSegmentInfo(signature, (uint)signature.Length), null).CreateElf(elf);
            return elf;
        }

        // The commands the programming logic sends for the production file page: the signature checked
        // first, then flash and EEPROM programmed and verified, after a chip erase when asked.
        private static IStatus Program(ProgrammingTarget target, string elf, bool erase, TargetCmdListener listener)
        {
            var commands = new List<ITargetCommand>();
            if (erase)
                commands.Add(new ChipErase("ISP", "ATmega328P", 0, "", listener));
            commands.Add(new VerifyMemory("signatures", "ISP", "ATmega328P", elf, listener, false));
            foreach (string memory in new[] { "prog", "eeprom" })
            {
                commands.Add(new WriteMemory(memory, "ISP", "ATmega328P", elf, erase, false, listener));
                commands.Add(new VerifyMemory(memory, "ISP", "ATmega328P", elf, listener, false));
            }
            return target.SetupProgrammingSessionAndExecuteCommandSet(new TargetCommandSet(commands, listener));
        }

        private static byte[] ReadEeprom(ProgrammingTarget target, TargetCmdListener listener)
        {
            string read = Path.GetTempFileName();
            Assert.True(new ReadMemory("eeprom", "ISP", "ATmega328P", read, listener).Execute(target).IsOk());
            return File.ReadAllBytes(read);
        }

        [Fact]
        public void ProgramsAndVerifiesFlashAndEepromThenReadsSignatureAndFuses()
        {
            using (var host = new ProgrammingHost())
            {
                ProgrammingTarget target = host.Targets.GetTools().Single().CreateProgrammingTarget();
                var listener = new TargetCmdListener(null, null, null);
                string elf = Elf(new byte[] { 0x0C, 0x94, 0x34, 0x00 }, new byte[] { 0xA5, 0x5A }, new byte[] { 0x0F, 0x95, 0x1E });

                IStatus status = Program(target, elf, true, listener);

                Assert.True(status.IsOk(), status.Message);
                Assert.Equal(new byte[] { 0xA5, 0x5A, 0xFF }, ReadEeprom(target, listener).Take(3));

                DeviceSignatures signatures = null;
                target.DeviceIdRead += (read, matches) => signatures = read;
                Assert.True(target.CheckDevice("ISP", "ATmega328P", listener).IsOk());
                Assert.Equal(0x1E950FU, signatures[DeviceSignatures.SignatureTypes.Signature]);

                // The fuse registers as the logic lists them from the device.
                IDevice device = ATServiceProvider.DeviceService.GetDeviceFromName("ATmega328P");
                List<TargetRegister> fuses = device.GetRegister("Fuses").SelectMany(g => g.Registers, (g, r) => new TargetRegister(r, g.AddressSpace.Name)).ToList();
                Assert.True(new ReadRegisters("ISP", "ATmega328P", ref fuses, listener).Execute(target).IsOk());
                Assert.Equal(0x62U, fuses.Single(f => f.Name == "LOW").Value);
            }
        }

        [Fact]
        public void RefusesAnElfBuiltForAnotherDevice()
        {
            using (var host = new ProgrammingHost())
            {
                ProgrammingTarget target = host.Targets.GetTools().Single().CreateProgrammingTarget();
                var listener = new TargetCmdListener(null, null, null);
                // Built for a device whose signature is 1E 98 02.
                string elf = Elf(new byte[] { 0x0C, 0x94 }, new byte[] { 0x11 }, new byte[] { 0x02, 0x98, 0x1E });

                IStatus status = Program(target, elf, false, listener);

                Assert.False(status.IsOk());
                Assert.Contains("does not match the device", status.Message);
                Assert.Equal(0xFF, ReadEeprom(target, listener)[0]);
            }
        }

        [Fact]
        public void TheProductionFileOfFlashAndEepromProgramsTheDeviceItIsMadeFor()
        {
            using (var host = new ProgrammingHost())
            {
                string flash = Path.GetTempFileName(), eeprom = Path.GetTempFileName(), elf = Path.GetTempFileName();
                File.WriteAllBytes(flash, new byte[] { 0x0C, 0x94, 0x34, 0x00 });
                File.WriteAllBytes(eeprom, new byte[] { 0x42 });
                IDevice device = ATServiceProvider.DeviceService.GetDeviceFromName("ATmega328P");
                var creator = new ProductionFileCreator(device, null, null, flash, eeprom, null) { IsFlashRequired = true, IsEePromRequired = true };

                creator.CreateElf(elf);

                ProgrammingTarget target = host.Targets.GetTools().Single().CreateProgrammingTarget();
                var listener = new TargetCmdListener(null, null, null);
                IStatus status = Program(target, elf, true, listener);
                Assert.True(status.IsOk(), status.Message);
                Assert.Equal(0x42, ReadEeprom(target, listener)[0]);
            }
        }

        [Fact]
        public void TheFirmwareCheckAnswersThatTheToolsFirmwareIsOlder()
        {
            using (var host = new ProgrammingHost("1.10/1.20"))
            {
                // The dialog's firmware check on the tool it selects.
                var logic = new ProgrammingLogic();
                logic.SelectTool(host.Targets.GetTools().Single());
                IStatus status;
                logic.CheckFirmwareForSelectedTool(out status);
                Assert.False(status.IsOk());
                Assert.Contains("older", status.Message);
            }
        }
    }
}
