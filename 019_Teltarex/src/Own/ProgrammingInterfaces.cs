/*
 * Declares the two interfaces that connect the programming dialog's pages. IProgrammingDialog
 * gives a page the dialog's state, its reporting members and its IProgrammingLogic. Through the
 * logic, a page runs erase, program, read, verify and register operations.
 */
using System;
using System.Collections.Generic;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TargetCommands;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// The programming operations the dialog's pages call.
    /// </summary>
    public interface IProgrammingLogic
    {
        /// <summary>
        /// The device the operations apply to, with its family given as a string.
        /// </summary>
        IDevice Device { get; }
        String DeviceFamily { get; }
        ProgrammingTarget ProgTarget { get; set; }
        String SelectedInterface { get; }
        /// <summary>
        /// The mode is an int, so an EraseTypes value is cast to int to pass it.
        /// </summary>
        Boolean ExecuteChipErase(int eraseMode, String eraseKey);
        /// <summary>
        /// Both security-bit calls take a DoneMethod and return an IStatus; the two register reads
        /// also take a DoneMethod but return nothing.
        /// </summary>
        IStatus GetSecurityBit(DoneMethod doneMethod);
        IStatus SetSecurityBit(DoneMethod doneMethod);
        List<TargetRegister> GetTargetRegisters(string registerName);
        /// <summary>
        /// Reports its status through the out parameter, alongside the returned name-value pairs.
        /// </summary>
        Dictionary<String, String> GetToolInformation(out IStatus status);
        bool IsMemoryTypeSupported(string memoryType);
        /// <summary>
        /// Program takes one memory type with both an erase flag and a verify flag; ProgramMemories
        /// takes a list of operations and an erase flag but no verify flag.
        /// </summary>
        void Program(string memoryType, string path, bool eraseBeforeProgramming, bool verifyAfterProgramming);
        void ProgramMemories(List<MemoryOperation> operations, string path, bool eraseBeforeProgramming);
        /// <summary>
        /// Read and Verify take one address-space name each; VerifyMemories takes several.
        /// </summary>
        void Read(String addressSpaceName, String path);
        void Verify(String addressSpaceName, String path);
        void VerifyMemories(List<string> addressSpaceNames, string path);
        void ReadRegisterNoAsync(String registerName, DoneMethod doneMethod);
        void ReadRegisters(String registerName, DoneMethod doneMethod);
        /// <summary>
        /// The Set...Property members each take a single value: an offset, two flags, and an
        /// address given as a string.
        /// </summary>
        void SetAddressSpaceOffsetProperty(ulong offset);
        void SetProgramFlashFromRamProperty(bool programFromRam);
        void SetProgramLockedDeviceProperty(bool tryProgramLockedDevice);
        void SetRamSnippetAddressProperty(string address);
    }

    /// <summary>
    /// The dialog as its pages see it.
    /// </summary>
    public interface IProgrammingDialog
    {
        IProgrammingLogic ProgrammingLogic { get; }
        IKnownTool CurrentTool { get; set; }
        String CurrentDeviceName { get; }
        /// <summary>
        /// Progress, StatusText and AddLogText are the ways a page reports back to the dialog.
        /// </summary>
        int Progress { get; set; }
        bool ProjectLoaded { get; set; }
        bool UseProject { get; set; }
        String StatusText { get; set; }
        System.Windows.Window WindowHandler { get; }
        void AddLogText(string message);
    }
}
