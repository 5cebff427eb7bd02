/*
 * Assembles an ELF production file from whichever memories the caller marks as required. The
 * caller sets the required flags and file paths, then calls CreateElf. CreateElf builds the flash,
 * EEPROM and user signature segments from files and reads fuses and lock bits from the target
 * synchronously through RegistersByteStreamReader. It then adds the device signature and hands all
 * segments to Elfio.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using ObvaFen.Services.Device;
using Teltarex.VsIde.AvrStudio.Debugging.Programming;
using ElfioWrapper;

namespace Teltarex.Programming
{
    /// <summary>
    /// Builds a production ELF file from the selected memories of a device.
    /// </summary>
    internal class ProductionFileCreator
    {
        private readonly IDevice _device;
        private readonly IProgrammingLogic _programmingLogic;
        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// CreateElf never clears these segment fields, so one set earlier stays in place and is
        /// passed on even when its flag is false.
        /// </summary>
        internal TextSegmentInfo TextSegmentInfo;
        internal EepromSegmentInfo EepromSegmentInfo;
        internal FuseSegmentInfo FuseSegmentInfo;
        internal LockBitsSegmentInfo LockBitsSegmentInfo;
        internal UserSignatureSegmentInfo UserSignatureSegmentInfo;
        internal bool IsFlashRequired;
        internal bool IsEePromRequired;
        internal bool IsFusesRequired;
        internal bool IsLockReuired;
        internal bool IsUserSignatureRequired;
        internal string FlashFilePath;
        internal string EepromFilePath;
        internal string UserSignatureFilePath;

        internal ProductionFileCreator(IDevice device, IProgrammingLogic programmingLogic, Dispatcher dispatcher)
        {
            _device = device;
            _programmingLogic = programmingLogic;
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Supplies the source files for the flash, EEPROM and user signature segments; the other
        /// constructor leaves them null.
        /// </summary>
        internal ProductionFileCreator(IDevice device, IProgrammingLogic programmingLogic, Dispatcher dispatcher, string flashFilePath, string eepromFilePath, string userSignatureFilePath)
            : this(device, programmingLogic, dispatcher)
        {
            FlashFilePath = flashFilePath;
            EepromFilePath = eepromFilePath;
            UserSignatureFilePath = userSignatureFilePath;
        }

        internal void CreateElf(string elfPath)
        {
            if (IsFlashRequired)
            {
                TextSegmentInfo = new TextSegmentInfo(FlashFilePath);
            }

            if (IsEePromRequired)
            {
                EepromSegmentInfo = new EepromSegmentInfo(EepromFilePath);
            }

            if (IsUserSignatureRequired)
            {
                UserSignatureSegmentInfo = new UserSignatureSegmentInfo(UserSignatureFilePath);
            }

            DeviceSignatureSegmentInfo deviceSignature;
            if (IsFusesRequired)
            {
                // A null result, which the reader returns when it builds no buffer, leaves
                // FuseSegmentInfo as it was.
                byte[] fuses = new RegistersByteStreamReader(_programmingLogic, "Fuses", _dispatcher).Read();
                if (fuses != null)
                {
                    // The segment length is the buffer length, which the reader sizes to reach the
                    // highest register address.
                    FuseSegmentInfo = new FuseSegmentInfo(fuses, Convert.ToUInt32(fuses.Count()));
                }
            }

            if (IsLockReuired)
            {
                byte[] lockBits = new RegistersByteStreamReader(_programmingLogic, "Lockbits", _dispatcher).Read();
                if (lockBits != null)
                {
                    LockBitsSegmentInfo = new LockBitsSegmentInfo(lockBits, Convert.ToUInt32(lockBits.Count()));
                }
            }

            // BitConverter emits the signature's bytes least significant first on little-endian
            // machines, and the segment is declared with a length of 3.
            deviceSignature = new DeviceSignatureSegmentInfo(BitConverter.GetBytes(_device.Signature), 3u);
            new Elfio(TextSegmentInfo, EepromSegmentInfo, FuseSegmentInfo, LockBitsSegmentInfo, deviceSignature, UserSignatureSegmentInfo).CreateElf(elfPath);
        }
    }
}
