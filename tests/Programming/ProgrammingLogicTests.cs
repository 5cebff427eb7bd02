/*
 * Runs the programming logic, set up as the programming dialog uses it, against a back-end process
 * that ProgrammingHost starts anew for each test. Elf builds an ELF from raw flash and EEPROM
 * images plus a device signature, and Memories lists what to check, program and verify. Jobs go
 * through host.Run, which waits until progress reaches 100 or a new status error appears. The
 * tests cover programming and verifying, the signature check against the selected device, a
 * refused ELF, a failed calibration read, a production file with fuses, STK600 card support and
 * the firmware revision check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElfioWrapper;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using Teltarex.Programming;
using Teltarex.VsIde.AvrStudio.Debugging.Programming;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Tests.Device;
using Xunit;

namespace Tests.Programming
{
    [Collection("ATServiceProvider")]
    public class ProgrammingLogicTests
    {
        /// <summary>
        /// Writes the flash and EEPROM images to temp files, builds an ELF from them with a
        /// signature segment, and returns the ELF's path.
        /// </summary>
        private static string Elf(byte[] flash, byte[] eeprom, byte[] signature)
        {
            string flashFile = Path.GetTempFileName(), eepromFile = Path.GetTempFileName(), elf = Path.GetTempFileName();
            File.WriteAllBytes(flashFile, flash);
            File.WriteAllBytes(eepromFile, eeprom);
            new Elfio(new TextSegmentInfo(flashFile), new EepromSegmentInfo(eepromFile), null, null,
                new DeviceSignatureSegmentInfo(signature, (uint)signature.Length), null).CreateElf(elf);
            return elf;
        }

        // The memories the production file page programs: the signature checked first, then flash and EEPROM
        // programmed and verified.
        private static List<MemoryOperation> Memories()
        {
            return new List<MemoryOperation>
            {
                new MemoryOperation { MemoryName = "signatures", Verify = true },
                new MemoryOperation { MemoryName = "prog", Program = true, Verify = true },
                new MemoryOperation { MemoryName = "eeprom", Program = true, Verify = true }
            };
        }

        /// <summary>
        /// Read runs as a job, so host.Run waits for it to finish before the file it writes is
        /// read.
        /// </summary>
        private static byte[] ReadEeprom(ProgrammingHost host, ProgrammingLogic logic)
        {
            string read = Path.GetTempFileName();
            host.Run(() => logic.Read("eeprom", read));
            return File.ReadAllBytes(read);
        }

        [Fact]
        public void ProgramsAndVerifiesAnElfThenReadsTheEepromAndTheDeviceSignature()
        {
            using (var host = new ProgrammingHost())
            {
                ProgrammingLogic logic = host.Logic();
                // The signature bytes are given lowest byte first: { 0x0F, 0x95, 0x1E } matches
                // the 0x1E950F read from the device below, and the selected ATmega328P is expected
                // to match it.
                string elf = Elf(new byte[] { 0x0C, 0x94, 0x34, 0x00 }, new byte[] { 0xA5, 0x5A }, new byte[] { 0x0F, 0x95, 0x1E });

                host.Run(() => logic.ProgramMemories(Memories(), elf, true));

                Assert.Empty(host.Status.Errors);
                // Only two EEPROM bytes were programmed, so the third byte must read back as 0xFF.
                Assert.Equal(new byte[] { 0xA5, 0x5A, 0xFF }, ReadEeprom(host, logic).Take(3));

                // The dialog's signature read.
                DeviceSignatures signatures = null;
                bool expected = false;
                // The event hands over the signatures read and whether they match the selected
                // device. The assertions after GetDeviceInfo rely on the event being raised during
                // that call.
                logic.ProgTarget.DeviceIdRead += (read, matches) => { signatures = read; expected = matches; };
                Assert.True(logic.GetDeviceInfo().IsOk());
                Assert.Equal(0x1E950FU, signatures[DeviceSignatures.SignatureTypes.Signature]);
                Assert.True(expected);
                Assert.Equal("OK", host.Log.Last());
            }
        }

        [Fact]
        public void TheSignatureReadIsRefusedWhenAnotherDeviceIsSelected()
        {
            // An ATmega168PA (1E 94 0B) described as the ATmega328P is, but for its signature.
            string atmega168pa = Path.GetTempFileName();
            // The copy of the ATmega328P description gets 0x94 and 0x0B in place of 0x95 and 0x0F,
            // and is added to the host's pack under its own name.
            File.WriteAllText(atmega168pa, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices", "ATmega328P.xml"))
                .Replace("0x95", "0x94").Replace("0x0F", "0x0B"));
            using (var host = new ProgrammingHost(extraDevices: DeviceHost.Entry("ATmega168PA", "ATmega", "AVR8", atmega168pa)))
            {
                ProgrammingLogic logic = host.Logic();
                IStatus status;
                Assert.True(logic.SelectDevice("ATmega168PA", out status));
                // The flag starts out true, so only a raised event that reports a mismatch lets
                // the final assertion pass.
                bool expected = true;
                logic.ProgTarget.DeviceIdRead += (read, matches) => expected = matches;

                logic.GetDeviceInfo();

                Assert.False(expected);
            }
        }

        [Fact]
        public void AFailedOscillatorCalibrationReadIsReported()
        {
            using (var host = new ProgrammingHost())
            {
                ProgrammingLogic logic = host.Logic();
                ushort osccal;

                // The tool answers the calibration read with an error.
                Assert.False(logic.ReadOscCal(0x66, out osccal).IsOk());
            }
        }

        [Fact]
        public void RefusesAnElfBuiltForAnotherDevice()
        {
            using (var host = new ProgrammingHost())
            {
                ProgrammingLogic logic = host.Logic();
                // Built for a device whose signature is 1E 98 02.
                string elf = Elf(new byte[] { 0x0C, 0x94 }, new byte[] { 0x11 }, new byte[] { 0x02, 0x98, 0x1E });

                // Programming must stop at the signature check. The error names the mismatch, and
                // the first EEPROM byte stays 0xFF instead of becoming the ELF's 0x11; each host
                // starts its own back-end, so no earlier test wrote it.
                host.Run(() => logic.ProgramMemories(Memories(), elf, false));

                Assert.Contains(host.Status.Errors, e => e.Contains("does not match the device"));
                Assert.Equal(0xFF, ReadEeprom(host, logic)[0]);
            }
        }

        [Fact]
        public void TheProductionFileHoldsTheFusesReadFromTheDeviceAndItsSignature()
        {
            using (var host = new ProgrammingHost())
            {
                ProgrammingLogic logic = host.Logic();
                string flash = Path.GetTempFileName(), elf = Path.GetTempFileName();
                File.WriteAllBytes(flash, new byte[] { 0x0C, 0x94, 0x34, 0x00 });
                // With both flash and fuses required, CreateElf takes the flash image from the
                // file and reads the fuses from the device through the logic.
                var creator = new ProductionFileCreator(logic.Device, logic, null) { FlashFilePath = flash, IsFlashRequired = true, IsFusesRequired = true };

                creator.CreateElf(elf);

                // The two fuse bytes must be the whole content of the segment at physical address
                // 0x820000 in the 32-bit ELF.
                using (var file = ELFSharp.ELF.ELFReader.Load<uint>(elf))
                    Assert.Equal(new byte[] { 0x62, 0xD9 }, file.Segments.Single(s => s.PhysicalAddress == 0x820000).GetFileContents());
                // The page's verify of the file against the device.
                host.Run(() => logic.VerifyMemories(new List<string> { "signatures", "fuses" }, elf));
                Assert.Empty(host.Status.Errors);
                Assert.Contains(host.Log, m => m.StartsWith("verify"));
            }
        }

        [Fact]
        public void TheCardStackSupportsADeviceOnlyWhereItsCardsListThatDevice()
        {
            // Routing card 1 lists the ATmega164P, routing card 2 the ATmega16 with a comment; both on socket card 0x10.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<STK600><ROUTING>"
                + "<CARD><RC_ID>0x01</RC_ID><RC_NAME>RC-164</RC_NAME><SC_ID>0x10</SC_ID><SC_NAME>SC-40</SC_NAME><VTG_MAX>5.5</VTG_MAX>"
                + "<TARGET><NAME>ATmega164P</NAME><COMMENT></COMMENT></TARGET></CARD>"
                + "<CARD><RC_ID>0x02</RC_ID><RC_NAME>RC-16</RC_NAME><SC_ID>0x10</SC_ID><SC_NAME>SC-40</SC_NAME><VTG_MAX>5.5</VTG_MAX>"
                + "<TARGET><NAME>ATmega16</NAME><COMMENT>4.5-5.5V</COMMENT></TARGET></CARD>"
                + "</ROUTING></STK600>");
            // The stack is built from a list of card files; here a single file holds both routing
            // cards.
            var cards = new CardStack(new List<string> { file });

            // Routing card 1 lists only the ATmega164P, so the ATmega16 is refused on it even
            // though both cards share socket card 0x10. Routing card 2 accepts it, and RC-16 is
            // the only card that supports it.
            Assert.False(cards.IsDeviceSupportedByCombo(0x01, 0x10, "ATmega16"));
            Assert.True(cards.IsDeviceSupportedByCombo(0x02, 0x10, "ATmega16"));
            Assert.Equal("RC-16", cards.SupportingCards("ATmega16").Single().RC.Name);
        }

        [Fact]
        public void TheFirmwareCheckAnswersThatTheToolsFirmwareIsOlder()
        {
            // The tool's firmware is given as 1.10 and the bundled firmware as 1.20, so the check
            // must find the tool's firmware older.
            using (var host = new ProgrammingHost("1.10/1.20"))
            {
                // The dialog's firmware check on the tool it selects.
                var logic = new ProgrammingLogic();
                // Only a tool is selected, with no device or interface, and the check still gives
                // its answer.
                logic.SelectTool(host.Targets.GetTools().Single());
                IStatus status;
                logic.CheckFirmwareForSelectedTool(out status);
                Assert.False(status.IsOk());
                Assert.Contains("older", status.Message);
                // The code on which the dialog opens the firmware upgrade dialog.
                Assert.Equal(131584, status.StatusCode);
            }
        }
    }
}
