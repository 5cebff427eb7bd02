/*
 * Drives the debug engine end to end through the debugger interop interfaces, as the debugger
 * would. Each test opens a DebugHost and calls Start, which writes Listing to a fresh program
 * file, adds a port with a Session as the requester, and subscribes the Session to the port's
 * events. Start then launches, attaches and resumes the process. When the port reports the
 * program, the Session attaches its engine and queues every engine event, and Until takes them in
 * order. AtEntryPoint runs to the entry point, from where the tests check breakpoints, stepping,
 * frames, memory and disassembly.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Microsoft.VisualStudio.Debugger.Interop;
using IConnectionPoint = Microsoft.VisualStudio.OLE.Interop.IConnectionPoint;
using IConnectionPointContainer = Microsoft.VisualStudio.OLE.Interop.IConnectionPointContainer;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint;
using Teltarex.VsIde.AvrStudio.Debugging.DebugEngine;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Tests.TargetService;
using Xunit;

namespace Tests.Debugging
{
    /// <summary>
    /// The test plays the debugger: it launches a program on a port of the engine's port supplier, attaches the engine
    /// when the port announces the program, and calls the engine through its interfaces as the debugger does.
    /// </summary>
    [Collection("ATServiceProvider")]
    public class DebugEngineTests : IClassFixture<BackendFixture>
    {
        /// <summary>
        /// The class fixture, which xUnit shares across this class's tests; its Service backs both
        /// the DebugHost and the port supplier.
        /// </summary>
        private readonly BackendFixture backend;
        /// <summary>
        /// Every line entry of Listing names this path, and LinePosition reports it, so breakpoints
        /// by file and line can match the listing.
        /// </summary>
        private static readonly string Main = Path.Combine(Path.GetTempPath(), "main.c");
        private static readonly string[] Listing =
        {
            "line 0x0040 " + Main + " 5 main", "line 0x0044 " + Main + " 6 main", "line 0x0048 " + Main + " 8 main",
            "line 0x0050 " + Main + " 12 tick", "symbol main 0x0040 64", "symbol counter 0x0100 42", "local main i 7"
        };

        /// <summary>
        /// xUnit injects the one fixture instance created for the whole class.
        /// </summary>
        public DebugEngineTests(BackendFixture backend)
        {
            this.backend = backend;
        }

        [Fact]
        public void LaunchingRunsTheProgramToItsEntryPoint()
        {
            using (var host = new DebugHost(backend))
            {
                Session session = Start(host);
                // Until returns the taken events including the thread create, so this pins both
                // the kinds and the order of the launch events.
                Assert.Equal(new[] { typeof(DebugEventEngineCreate), typeof(DebugEventProgramCreate), typeof(DebugEventModuleLoad), typeof(DebugEventLoadComplete), typeof(DebugEventThreadCreate) },
                    session.Until<IDebugThreadCreateEvent2>().Select(e => e.GetType()));

                session.Program.Continue(session.Thread);
                Assert.IsType<DebugEventEntryPoint>(session.Until<IDebugEntryPointEvent2>().Single());
                Assert.Equal("main Line: 5", session.Frame().m_bstrFuncName);
            }
        }

        [Fact]
        public void ABreakRequestedBeforeTheLaunchLoadsTheProgramOnceAndBreaks()
        {
            using (var host = new DebugHost(backend))
            {
                // With the break asked before the launch, the same five launch events must still
                // arrive, so the program is loaded once.
                Session session = Start(host, true);
                Assert.Equal(5, session.Until<IDebugThreadCreateEvent2>().Count);

                session.Program.Continue(session.Thread);
                // The pending break is delivered when the program runs, so a break event comes in
                // place of the entry point event.
                Assert.IsType<DebugEventBreak>(session.Until<IDebugBreakEvent2>().Single());
            }
        }

        [Fact]
        public void ABreakpointOnALinesCodeIsBoundAndHitAndOneOnALineWithoutCodeFails()
        {
            using (var host = new DebugHost(backend))
            {
                Session session = AtEntryPoint(host);

                // Line 7 has no code: the bind fails with an error breakpoint.
                Assert.Equal(Constants.S_FALSE, session.Breakpoint(enum_BP_LOCATION_TYPE.BPLT_CODE_FILE_LINE, new LinePosition(6)).Bind());
                // A failed bind sends an error event; the message is reached through its error
                // breakpoint and that breakpoint's resolution.
                var error = Assert.IsAssignableFrom<IDebugBreakpointErrorEvent2>(session.Until<IDebugBreakpointErrorEvent2>().Single());
                IDebugErrorBreakpoint2 errorBreakpoint;
                IDebugErrorBreakpointResolution2 errorResolution;
                error.GetErrorBreakpoint(out errorBreakpoint);
                errorBreakpoint.GetBreakpointResolution(out errorResolution);
                // Interop out-structures come back through one-element arrays, filled by the call.
                var errorInfo = new BP_ERROR_RESOLUTION_INFO[1];
                errorResolution.GetResolutionInfo(enum_BPERESI_FIELDS.BPERESI_ALLFIELDS, errorInfo);
                Assert.StartsWith("The breakpoint could not be set", errorInfo[0].bstrMessage);

                // The code of line 8 as the debugger finds it for the editor's line. (A line breakpoint bound on it makes
                // its resolution a COM interface of the code context, which Mono cannot wrap: IDebugCodeContext2 takes
                // arrays of structures.)
                IEnumDebugCodeContexts2 contexts;
                session.Program.EnumCodeContexts(new LinePosition(7), out contexts);
                var code = new IDebugCodeContext2[1];
                uint fetched = 0;
                // fetched is passed by ref and overwritten by each Next call, so one variable
                // serves every enumeration in this test.
                contexts.Next(1, code, ref fetched);
                Assert.Equal(Constants.S_OK, session.Breakpoint(enum_BP_LOCATION_TYPE.BPLT_CODE_CONTEXT, code[0]).Bind());
                // A good bind sends exactly one bound event, from which the bound breakpoint is
                // taken to compare with the hit.
                var bound = (IDebugBreakpointBoundEvent2)session.Until<IDebugBreakpointBoundEvent2>().Single();
                IEnumDebugBoundBreakpoints2 boundEnum;
                bound.EnumBoundBreakpoints(out boundEnum);
                var boundBreakpoints = new IDebugBoundBreakpoint2[1];
                boundEnum.Next(1, boundBreakpoints, ref fetched);

                session.Program.Continue(session.Thread);
                var hit = (IDebugBreakpointEvent2)session.Until<IDebugBreakpointEvent2>().Single();
                IEnumDebugBoundBreakpoints2 hitEnum;
                hit.EnumBreakpoints(out hitEnum);
                var hitBreakpoints = new IDebugBoundBreakpoint2[1];
                hitEnum.Next(1, hitBreakpoints, ref fetched);
                // Same checks identity: the hit event must hand back the very object that the
                // bound event enumerated.
                Assert.Same(boundBreakpoints[0], hitBreakpoints[0]);
                Assert.Equal("main Line: 8", session.Frame().m_bstrFuncName);
            }
        }

        [Fact]
        public void StepsBySourceLineAndByInstruction()
        {
            using (var host = new DebugHost(backend))
            {
                Session session = AtEntryPoint(host);

                Assert.Equal(Constants.S_OK, session.Program.Step(session.Thread, enum_STEPKIND.STEP_OVER, enum_STEPUNIT.STEP_LINE));
                session.Until<IDebugBreakEvent2>();
                Assert.Equal("main Line: 6", session.Frame().m_bstrFuncName);
                // An instruction step from 0x0044 lands two bytes on, at 0x0046, which the thread
                // location shows in eight hex digits.
                Assert.Equal(Constants.S_OK, session.Program.Step(session.Thread, enum_STEPKIND.STEP_INTO, enum_STEPUNIT.STEP_INSTRUCTION));
                session.Until<IDebugBreakEvent2>();
                var properties = new THREADPROPERTIES[1];
                session.Thread.GetThreadProperties(enum_THREADPROPERTY_FIELDS.TPF_LOCATION, properties);
                Assert.Equal("0x00000046", properties[0].bstrLocation);

                // Stepping out needs a call stack, which the target does not report: the step fails.
                Assert.Equal(Constants.S_FALSE, session.Program.Step(session.Thread, enum_STEPKIND.STEP_OUT, enum_STEPUNIT.STEP_LINE));
                // The refused step is reported to the host's StatusLog, and Single also asserts
                // that it is the only error logged.
                Assert.Contains("Unsupported step mode 5", host.Status.Errors.Single());
            }
        }

        [Fact]
        public void AFrameShowsItsPlaceLocalsExpressionsAndRegisters()
        {
            using (var host = new DebugHost(backend))
            {
                Session session = AtEntryPoint(host);
                // The frame object is filled only because Frame asks for FIF_FRAME.
                IDebugStackFrame2 frame = session.Frame().m_pFrame;

                IDebugDocumentContext2 document;
                frame.GetDocumentContext(out document);
                string file;
                document.GetName(enum_GETNAME_TYPE.GN_FILENAME, out file);
                var begin = new TEXT_POSITION[1];
                document.GetStatementRange(begin, new TEXT_POSITION[1]);
                Assert.Equal(Main + ":4", file + ":" + begin[0].dwLine);

                // The locals filter yields just the listing's local entry for main.
                Assert.Equal(new[] { "i = 7" }, Properties(frame, GuidsList.guidFilterLocalsPlusArgs).Select(p => p.bstrName + " = " + p.bstrValue));

                // A variable's frame, as the debugger asks for it through the extended info, is the code at the frame.
                Guid guidFrame = new Guid("0e2fc65e-56ce-11d1-b528-00aa004a8797");
                object extended;
                // Properties enumerates anew on each call, so this property is a fresh object from
                // the same frame.
                Assert.Equal(Constants.S_OK, Properties(frame, GuidsList.guidFilterLocalsPlusArgs)[0].pProperty.GetExtendedInfo(ref guidFrame, out extended));
                var place = new CONTEXT_INFO[1];
                ((IDebugCodeContext2)extended).GetInfo(enum_CONTEXT_INFO_FIELDS.CIF_ADDRESSABSOLUTE, place);
                // The frame is at the entry point, so the variable's context reads 0x40, here
                // written with six hex digits.
                Assert.Equal("0x000040", place[0].bstrAddressAbsolute);

                IDebugExpressionContext2 context;
                frame.GetExpressionContext(out context);
                // counter is evaluated through its symbol; an unknown name does not throw, and its
                // error text comes back as the value.
                Assert.Equal("42", Evaluate(context, "counter"));
                Assert.Equal("Unable to create expression missing", Evaluate(context, "missing"));

                // A CPU register (first group) written through the debugger reads back.
                DEBUG_PROPERTY_INFO cpu = Properties(frame, GuidsList.guidFilterRegisters)[0];
                // The group's own property reads as it is listed.
                var cpuInfo = new DEBUG_PROPERTY_INFO[1];
                // Radix 16 is asked here, as Children uses, so the group's info can be compared
                // with its listed form.
                cpu.pProperty.GetPropertyInfo(enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ALL, 16, 0, null, 0, cpuInfo);
                Assert.Equal(cpu.dwAttrib, cpuInfo[0].dwAttrib);
                // SetValueAsString takes the text in radix 16, so "5A" is written to R16.
                Assert.Equal(Constants.S_OK, Children(cpu.pProperty).Single(r => r.bstrName == "R16").pProperty.SetValueAsString("5A", 16, 0));
                // The registers are enumerated again rather than reusing cpu, so the value shown
                // is read back after the write.
                Assert.Equal("0x5A", Children(Properties(frame, GuidsList.guidFilterRegisters)[0].pProperty).Single(r => r.bstrName == "R16").bstrValue);
            }
        }

        [Fact]
        public void AFrameWithoutArgumentsFromTheTargetListsNoArguments()
        {
            using (var host = new DebugHost(backend))
            {
                Session session = AtEntryPoint(host);

                // The call stack window asks for the arguments too; the target reports none for main.
                IEnumDebugFrameInfo2 frames;
                // FIF_ARGS is asked along with the name, as the call stack window does.
                Assert.Equal(Constants.S_OK, session.Thread.EnumFrameInfo(enum_FRAMEINFO_FLAGS.FIF_FUNCNAME | enum_FRAMEINFO_FLAGS.FIF_ARGS, 10, out frames));
                var info = new FRAMEINFO[1];
                uint fetched = 0;
                frames.Next(1, info, ref fetched);
                Assert.Equal("main", info[0].m_bstrFuncName);
                // No arguments give an empty string, not null.
                Assert.Equal(string.Empty, info[0].m_bstrArgs);
            }
        }

        [Fact]
        public void ACodeContextMovedBackByItsOwnAddressIsAtAddressZero()
        {
            using (var host = new DebugHost(backend))
            {
                Session session = AtEntryPoint(host);
                IDebugCodeContext2 code;
                session.Frame().m_pFrame.GetCodeContext(out code);

                IDebugMemoryContext2 start;
                // The frame is at 0x40, so subtracting 0x40 gives 0.
                Assert.Equal(Constants.S_OK, code.Subtract(0x40, out start));
                var info = new CONTEXT_INFO[1];
                start.GetInfo(enum_CONTEXT_INFO_FIELDS.CIF_ADDRESSABSOLUTE, info);
                Assert.Equal("0x000000", info[0].bstrAddressAbsolute);
            }
        }

        [Fact]
        public void ProgramMemoryWrittenThroughTheDebuggerReadsBackAndDisassembles()
        {
            using (var host = new DebugHost(backend))
            {
                Session session = AtEntryPoint(host);
                IDebugCodeContext2 code;
                session.Frame().m_pFrame.GetCodeContext(out code);

                // LDI R16, 0x2A; RJMP back to it; RET
                byte[] instructions = { 0x0A, 0xE2, 0xFE, 0xCF, 0x08, 0x95 };
                IDebugMemoryBytes2 memory;
                session.Program.GetMemoryBytes(out memory);
                // The write starts at the frame's code context, 0x0040, and its length comes from
                // the array.
                Assert.Equal(Constants.S_OK, memory.WriteAt(code, (uint)instructions.Length, instructions));
                var read = new byte[6];
                uint count, unreadable = 0;
                // unreadable is passed by ref and starts at 0, so the assertion below proves that
                // the read left it untouched.
                memory.ReadAt(code, 6, read, out count, ref unreadable);
                Assert.Equal(instructions, read);
                Assert.Equal(0u, unreadable);

                IDebugDisassemblyStream2 stream;
                // DSS_ALL lets the stream go on past the written bytes from the code context.
                session.Program.GetDisassemblyStream(enum_DISASSEMBLY_STREAM_SCOPE.DSS_ALL, code, out stream);
                var lines = new DisassemblyData[4];
                stream.Read(4, enum_DISASSEMBLY_STREAM_FIELDS.DSF_ALL, out count, lines);
                // Four lines are read where three instructions were written, so the fourth decodes
                // what follows; addresses advance two bytes a line: 0x40, 0x42, 0x44, 0x46.
                Assert.Equal(new[] { "0040 LDI R16, 0x2A", "0042 RJMP 0x0040", "0044 RET", "0046 NOP" }, lines.Select(l => l.bstrAddress + " " + l.bstrOpcode));
                Assert.Equal("file://" + Main, lines[2].bstrDocumentUrl);
            }
        }

        /// <summary>
        /// Enumerates the frame's properties for one filter in radix 10; the count given back is
        /// not used, since Take asks the enumerator for it.
        /// </summary>
        private static DEBUG_PROPERTY_INFO[] Properties(IDebugStackFrame2 frame, Guid filter)
        {
            uint count;
            IEnumDebugPropertyInfo2 properties;
            frame.EnumProperties(enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ALL, 10, ref filter, 0, out count, out properties);
            return Take(properties);
        }

        /// <summary>
        /// An empty filter lists every child, in radix 16, which is why register values read as
        /// hex.
        /// </summary>
        private static DEBUG_PROPERTY_INFO[] Children(IDebugProperty2 property)
        {
            Guid none = Guid.Empty;
            IEnumDebugPropertyInfo2 children;
            property.EnumChildren(enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ALL, 16, ref none, 0, null, 0, out children);
            return Take(children);
        }

        /// <summary>
        /// Sizes the array by GetCount and fetches that many in one Next call; if fewer come back,
        /// the rest of the array keeps default entries.
        /// </summary>
        private static DEBUG_PROPERTY_INFO[] Take(IEnumDebugPropertyInfo2 properties)
        {
            uint count;
            properties.GetCount(out count);
            var infos = new DEBUG_PROPERTY_INFO[count];
            properties.Next(count, infos, out count);
            return infos;
        }

        /// <summary>
        /// Parses in radix 10 and evaluates at once, ignoring the return codes, and returns only
        /// the value text, which is also where an error's message shows.
        /// </summary>
        private static string Evaluate(IDebugExpressionContext2 context, string text)
        {
            IDebugExpression2 expression;
            string error;
            uint at;
            context.ParseText(text, 0, 10, out expression, out error, out at);
            IDebugProperty2 result;
            expression.EvaluateSync(0, 0, null, out result);
            var info = new DEBUG_PROPERTY_INFO[1];
            result.GetPropertyInfo(enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE, 10, 0, null, 0, info);
            return info[0].bstrValue;
        }

        /// <summary>
        /// Drains the launch events up to the thread create, which also sets Thread, then continues
        /// and waits for the entry point.
        /// </summary>
        private Session AtEntryPoint(DebugHost host)
        {
            Session session = Start(host);
            session.Until<IDebugThreadCreateEvent2>();
            session.Program.Continue(session.Thread);
            session.Until<IDebugEntryPointEvent2>();
            return session;
        }

        /// <summary>
        /// Launches the program on the simulator's port as the debugger does: the port launches it suspended, the
        /// debugger attaches to the process and asks for its programs, and resumes it.
        /// </summary>
        private Session Start(DebugHost host, bool breakBeforeLaunch = false)
        {
            // The data breakpoint service as its package makes it (the engine binds its breakpoints at launch), and the
            // host's automation object, which the engine looks for.
            host.AddService(typeof(SDataBreakpointService), ((IServiceProvider)new DataBreakpointPackage()).GetService(typeof(SDataBreakpointService)));
            PythonScript.dte = HostObject.Create<EnvDTE.DTE>();
            // A unique name per launch keeps tests from sharing a program file.
            string program = Path.Combine(Path.GetTempPath(), "app" + Guid.NewGuid().ToString("N") + ".elf");
            File.WriteAllLines(program, Listing);
            // The Session exists before the port, because AddPort asks it for the port name.
            var session = new Session();
            IDebugPort2 port;
            Assert.Equal(Constants.S_OK, new DebugPortSupplier(backend.Service).AddPort(session, out port));
            ((DebugPort)port).Target.Device = HostObject.Create<IDevice>(new Dictionary<string, object> { { "Name", "ATmega328P" }, { "Architecture", "AVR8" } });
            // Subscribing the Session to the port's events is what makes it attach the engine when
            // the program is created; the cookie is not used afterwards.
            IConnectionPoint events;
            Guid iid = typeof(IDebugPortEvents2).GUID;
            ((IConnectionPointContainer)port).FindConnectionPoint(ref iid, out events);
            uint cookie;
            events.Advise(session, out cookie);

            IDebugProcess2 process;
            ((IDebugPortEx2)port).LaunchSuspended(program, null, Path.GetTempPath(), null, 0, 0, 0, out process);
            // The engine's GUID picks which engine's program nodes the process adds.
            Guid engine = typeof(DebugEngine).GUID;
            // Attaching starts the launch, which waits on the target until the engine has taken the program (a device
            // is programmed first, so the debugger is always quicker; the stand-in launches at once).
            lock (((DebugPort)port).Target)
            {
                ((IDebugProcessEx2)process).Attach(null);
                ((IDebugProcessEx2)process).AddImplicitProgramNodes(ref engine, null, 0);
                // The user's break while the device is still being programmed.
                if (breakBeforeLaunch)
                    session.Engine.CauseBreak();
            }
            ((IDebugPortEx2)port).ResumeProcess(process);
            // Returns without waiting: tests take the launch events through Until.
            return session;
        }

        /// <summary>
        /// The debugger's side of a session: it names the port, attaches the engine to the program the port announces
        /// and collects the engine's events.
        /// </summary>
        private class Session : IDebugPortRequest2, IDebugPortEvents2, IDebugEventCallback2
        {
            /// <summary>
            /// Each session has its own engine, attached in the port event handler.
            /// </summary>
            public readonly DebugEngine Engine = new DebugEngine();
            /// <summary>
            /// Holds events in arrival order; Add and TryTake may run on different threads.
            /// </summary>
            private readonly BlockingCollection<IDebugEvent2> events = new BlockingCollection<IDebugEvent2>();
            /// <summary>
            /// Set when the port announces the program, before any engine event arrives.
            /// </summary>
            public IDebugProgram2 Program;
            /// <summary>
            /// Kept from the last engine event that carried a thread.
            /// </summary>
            public IDebugThread2 Thread;

            public int GetPortName(out string pbstrPortName)
            {
                // The name that AddPort reads from this request object.
                pbstrPortName = "Simulator#";
                return Constants.S_OK;
            }

            /// <summary>
            /// Every port event attaches the engine to the program it carries, for a launch, and
            /// the engine's result goes back to the port.
            /// </summary>
            public int Event(IDebugCoreServer2 pServer, IDebugPort2 pPort, IDebugProcess2 pProcess, IDebugProgram2 pProgram, IDebugEvent2 pEvent, ref Guid riidEvent)
            {
                Program = pProgram;
                return Engine.Attach(new[] { pProgram }, null, 1, this, enum_ATTACH_REASON.ATTACH_REASON_LAUNCH);
            }

            public int Event(IDebugEngine2 pEngine, IDebugProcess2 pProcess, IDebugProgram2 pProgram, IDebugThread2 pThread, IDebugEvent2 pEvent, ref Guid riidEvent, uint dwAttrib)
            {
                // Events without a thread keep the last known one, so Thread stays set across
                // them.
                Thread = pThread ?? Thread;
                events.Add(pEvent);
                return Constants.S_OK;
            }

            /// <summary>
            /// The events up to the first of the kind asked for, that one included.
            /// </summary>
            public List<IDebugEvent2> Until<T>()
            {
                // Each take waits up to 5000 ms; on a timeout the message lists the kinds taken so
                // far. Events after the first T stay queued for the next call.
                var taken = new List<IDebugEvent2>();
                IDebugEvent2 e;
                do
                {
                    Assert.True(events.TryTake(out e, 5000), "No " + typeof(T).Name + " after " + string.Join(", ", taken.Select(t => t.GetType().Name)));
                    taken.Add(e);
                }
                while (!(e is T));
                return taken;
            }

            /// <summary>
            /// Creates the pending breakpoint only; the caller binds it and reads the result.
            /// </summary>
            public IDebugPendingBreakpoint2 Breakpoint(enum_BP_LOCATION_TYPE type, object location)
            {
                IDebugPendingBreakpoint2 pending;
                Engine.CreatePendingBreakpoint(new Request(type, location), out pending);
                return pending;
            }

            public FRAMEINFO Frame()
            {
                IEnumDebugFrameInfo2 frames;
                // Only the first frame is fetched, with the name, its line and the frame object.
                Thread.EnumFrameInfo(enum_FRAMEINFO_FLAGS.FIF_FUNCNAME | enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_LINES | enum_FRAMEINFO_FLAGS.FIF_FRAME, 10, out frames);
                var info = new FRAMEINFO[1];
                uint fetched = 0;
                frames.Next(1, info, ref fetched);
                return info[0];
            }
        }

        /// <summary>
        /// A breakpoint request as the debugger makes it: at a document position, or at a code context.
        /// </summary>
        private class Request : IDebugBreakpointRequest2
        {
            /// <summary>
            /// The location kind, which decides where GetRequestInfo puts the location.
            /// </summary>
            private readonly enum_BP_LOCATION_TYPE type;
            private readonly object location;

            public Request(enum_BP_LOCATION_TYPE type, object location)
            {
                this.type = type;
                this.location = location;
            }

            public int GetLocationType(enum_BP_LOCATION_TYPE[] pBPLocationType)
            {
                pBPLocationType[0] = type;
                return Constants.S_OK;
            }

            /// <summary>
            /// A file and line location is stored in unionmember2 and any other location in
            /// unionmember1, each as an IUnknown pointer to the object given.
            /// </summary>
            public int GetRequestInfo(enum_BPREQI_FIELDS dwFields, BP_REQUEST_INFO[] pBPRequestInfo)
            {
                pBPRequestInfo[0].bpLocation.bpLocationType = (uint)type;
                if (type == enum_BP_LOCATION_TYPE.BPLT_CODE_FILE_LINE)
                    pBPRequestInfo[0].bpLocation.unionmember2 = Marshal.GetIUnknownForObject(location);
                else
                    pBPRequestInfo[0].bpLocation.unionmember1 = Marshal.GetIUnknownForObject(location);
                return Constants.S_OK;
            }
        }

        /// <summary>
        /// A line (0-based) of the source file, as the debugger's editor gives it.
        /// </summary>
        private class LinePosition : IDebugDocumentPosition2
        {
            private readonly uint line;

            public LinePosition(uint line)
            {
                this.line = line;
            }

            public int GetFileName(out string pbstrFileName)
            {
                pbstrFileName = Main;
                return Constants.S_OK;
            }

            public int GetRange(TEXT_POSITION[] pBegPosition, TEXT_POSITION[] pEndPosition)
            {
                // Begin and end fall on the same line, and the columns keep their default of 0.
                pBegPosition[0].dwLine = pEndPosition[0].dwLine = line;
                return Constants.S_OK;
            }

            public int GetDocument(out IDebugDocument2 ppDoc)
            {
                ppDoc = null;
                // No document object exists, so the caller must rely on the file name and range.
                return Constants.E_NOTIMPL;
            }

            public int IsPositionInDocument(IDebugDocument2 pDoc)
            {
                return Constants.E_NOTIMPL;
            }
        }

        /// <summary>
        /// A host object of which the code reads a few values (or none), a value given as a function being asked anew at
        /// each call: every other member answers its default. It stands for every interface that it is asked for, as a
        /// service both names and is the service.
        /// </summary>
        internal class HostObject : RealProxy, IRemotingTypeInfo
        {
            /// <summary>
            /// Keyed by member name, with a property's "get_" prefix removed.
            /// </summary>
            private readonly Dictionary<string, object> values;

            private HostObject(Type type, Dictionary<string, object> values) : base(type)
            {
                this.values = values;
            }

            /// <summary>
            /// Without values every member answers its default; the transparent proxy is cast to T.
            /// </summary>
            public static T Create<T>(Dictionary<string, object> values = null)
            {
                return (T)new HostObject(typeof(T), values ?? new Dictionary<string, object>()).GetTransparentProxy();
            }

            /// <summary>
            /// Required by IRemotingTypeInfo.
            /// </summary>
            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o)
            {
                // Any interface is accepted, so the proxy can be cast to any interface it is asked
                // for.
                return fromType.IsInterface;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                object value;
                // For a property Name, values["Name"] is looked up. A missing value-typed result
                // becomes that type's default, such as 0 or false, while reference and void
                // results stay null.
                if (!values.TryGetValue(call.MethodName.Replace("get_", ""), out value) && type.IsValueType && type != typeof(void))
                    value = Activator.CreateInstance(type);
                // A stored Func<object> is called on each invocation, so its answer can change
                // between calls.
                return new ReturnMessage(value is Func<object> ask ? ask() : value, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
