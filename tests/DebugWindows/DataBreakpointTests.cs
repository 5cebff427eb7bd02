/*
 * Covers the data breakpoint dialog's setup model, the saving of data breakpoints with the
 * solution options and their loading, and the placeholder parser for when-hit messages. Each test
 * first launches a debug target through a DebugHost on the backend fixture and disposes it
 * afterwards. Saving and loading use an in-memory IStream and a small in-memory breakpoint
 * service. The write fills the stream, the stream is rewound, and the read rebuilds the breakpoint
 * in a second service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.OLE.Interop;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint;
using Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint.WhenHit;
using Tests.Debugging;
using Tests.TargetService;
using Xunit;

namespace Tests.DebugWindows
{
    [Collection("ATServiceProvider")]
    public class DataBreakpointTests : IClassFixture<BackendFixture>, IDisposable
    {
        private readonly DebugHost host;

        // The dialog reads its locations on the current target.
        public DataBreakpointTests(BackendFixture backend)
        {
            // xUnit builds the class again for every test, so each test launches its own target.
            host = new DebugHost(backend);
            host.Launch();
        }

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void ABreakpointSetInTheDialogIsSavedWithTheSolutionAndLoadedAgain()
        {
            // 0x120 lies in the data space, so the settings are valid; the address is shown padded
            // to eight hex digits in parentheses.
            var setup = new MegaSetupControlViewModel { Location = "0x120", AccessMode = DataBreakpointAccessMode.WriteOnly };
            Assert.True(setup.IsSettingsValid);
            Assert.Equal("(0x00000120)", setup.LocationAddressStr);
            // The window view model turns the setup into the config that gets saved.
            DataBreakpointConfig config = new DataBreakpointWindowViewModel(setup).BreakpointConfig;

            var saved = new Breakpoints();
            saved.AddBreakpoint(config);
            var stream = new OptionsStream();
            Persist(() => DataBreakpointPersistance.Write(stream, DataBreakpointPersistance.DataBreakpointKeyStr, saved));
            // Rewinds the memory stream so Read starts where Write began; left at the end, Read
            // would find no bytes.
            stream.Data.Position = 0;
            var loaded = new Breakpoints();
            Persist(() => DataBreakpointPersistance.Read(stream, DataBreakpointPersistance.DataBreakpointKeyStr, loaded));

            DataBreakpointConfig back = loaded.DataBreakpoints.Single().Config;
            // The location comes back as typed ("0x120"), not in its padded display form, and the
            // breakpoint is enabled.
            Assert.Equal("0x120", back.Location);
            Assert.Equal(DataBreakpointAccessMode.WriteOnly, back.AccessMode);
            Assert.True(back.Enable);
        }

        [Fact]
        public void AnAddressOutsideTheDataSpaceIsReportedOnTheLocation()
        {
            // 0x12345 is outside the data space, so the IDataErrorInfo indexer for "Location"
            // returns the range message and the settings turn invalid.
            var setup = new MegaSetupControlViewModel { Location = "0x12345" };
            Assert.Equal(MegaSetupControlViewModel.LocationAddrMustBeWithValidRange, ((IDataErrorInfo)setup)["Location"]);
            Assert.False(setup.IsSettingsValid);
        }

        [Fact]
        public void TheWhenHitMessageResolvesItsPlaceholders()
        {
            // With a null resolver argument, $TIME and $DATE still resolve while $FUNCTION stays
            // as written.
            var parser = new WhenHitMessageParser(new WhenHitMessageResolver(null));
            // A backslash keeps the brace after it literal and is dropped, while {0x10} between
            // braces becomes its decimal value: the result is "{16}".
            string message = parser.GetResolvedMessage(@"hit at $TIME: \{{0x10}\} in $FUNCTION");
            Assert.Matches(@"^hit at \S+: \{16\} in \$FUNCTION$", message);
            // The first {0x10} follows an escaped brace and stays literal; the second becomes 16.
            Assert.Equal("{0x10} 16", parser.GetResolvedMessage(@"\{0x10} {0x10}"));
            // $DATE resolves to today in the current culture's short date format, "d".
            Assert.Equal(DateTime.Now.ToString("d"), parser.GetResolvedMessage("$DATE"));
        }

        // The persistence releases the stream as a COM object after its work; a managed stream is none.
        private static void Persist(Action action)
        {
            Assert.Throws<ArgumentException>(action);
        }

        /// <summary>
        /// Holds only an id and a config; every other member is a constant.
        /// </summary>
        private class Breakpoint : IDataBreakpoint
        {
            public string Id { get; set; }
            public DataBreakpointState State => DataBreakpointState.New;
            public string Message => null;
            public string Address => null;
            public uint CurrentHitCount => 0;
            public DataBreakpointConfig Config { get; set; }
        }

        private class Breakpoints : IDataBreakpointService
        {
            private readonly List<IDataBreakpoint> list = new List<IDataBreakpoint>();

            /// <summary>
            /// Ids count from 1 at the time of adding, so the first breakpoint gets "1";
            /// GetDataBreakpoint looks ids up with First, which throws for one that is absent.
            /// </summary>
            public void AddBreakpoint(DataBreakpointConfig config) => list.Add(new Breakpoint { Id = (list.Count + 1).ToString(), Config = config });
            public IEnumerable<IDataBreakpoint> DataBreakpoints => list;
            public void RemoveAll() => list.Clear();
            /// <summary>
            /// The location-based adds throw, so the breakpoint that loading produced must have
            /// come through the config overload, the only one that fills the list.
            /// </summary>
            public void AddBreakpoint(string location, DataBreakpointAccessMode accessMode) => throw new NotSupportedException();
            public void AddSimulatorBreakpoint(string location, DataBreakpointAccessMode accessMode, uint byteCount) => throw new NotSupportedException();
            public IDataBreakpoint GetDataBreakpoint(string id) => list.First(b => b.Id == id);
            public void Enable(string id) { }
            public void Disable(string id) { }
            public void Remove(string id) { }
            public void ChangeHitCountCondition(string id, DataBreakpointHitCountInfo hitCountInfo, uint currentHitCount) { }
            public void ChangeWhenHitInformation(string id, DataBreakpointTriggerInfo triggerInfo) { }
            public void RefreshDataBreakpoints() { }
            public void BindAll() { }
            public void UnbindAll() { }
        }

        /// <summary>
        /// The solution options stream, in memory.
        /// </summary>
        private class OptionsStream : IStream
        {
            /// <summary>
            /// The backing store that the test rewinds between the write and the read.
            /// </summary>
            public readonly MemoryStream Data = new MemoryStream();

            /// <summary>
            /// Reports the bytes actually read, which can be fewer than cb at the end of the data.
            /// </summary>
            public void Read(byte[] pv, uint cb, out uint pcbRead) => pcbRead = (uint)Data.Read(pv, 0, (int)cb);
            public void Write(byte[] pv, uint cb, out uint pcbWritten) { Data.Write(pv, 0, (int)cb); pcbWritten = cb; }
            public void Seek(LARGE_INTEGER dlibMove, uint dwOrigin, ULARGE_INTEGER[] plibNewPosition)
            {
                // The COM seek origins 0, 1 and 2 match SeekOrigin Begin, Current and End, so a
                // plain cast maps them.
                long position = Data.Seek(dlibMove.QuadPart, (SeekOrigin)dwOrigin);
                // The new-position array is optional and is filled only when the caller passes
                // one.
                if (plibNewPosition != null && plibNewPosition.Length > 0)
                    plibNewPosition[0].QuadPart = (ulong)position;
            }
            public void SetSize(ULARGE_INTEGER libNewSize) => Data.SetLength((long)libNewSize.QuadPart);
            public void CopyTo(IStream pstm, ULARGE_INTEGER cb, ULARGE_INTEGER[] pcbRead, ULARGE_INTEGER[] pcbWritten) => throw new NotSupportedException();
            public void Commit(uint grfCommitFlags) { }
            public void Revert() { }
            public void LockRegion(ULARGE_INTEGER libOffset, ULARGE_INTEGER cb, uint dwLockType) { }
            public void UnlockRegion(ULARGE_INTEGER libOffset, ULARGE_INTEGER cb, uint dwLockType) { }
            /// <summary>
            /// Only the size is filled in; the other STATSTG fields keep their defaults.
            /// </summary>
            public void Stat(STATSTG[] pstatstg, uint grfStatFlag) => pstatstg[0].cbSize.QuadPart = (ulong)Data.Length;
            public void Clone(out IStream ppstm) => throw new NotSupportedException();
        }
    }
}
