/*
 * Represents one stack frame of a debug session for the Visual Studio debugger interfaces, built
 * from a thread, a FRAMEINFO and the target's stack trace entry for that frame. The debugger asks
 * the frame for its code and document contexts, its name, language and expression context, and for
 * property lists. Each of these is answered from the stored FRAMEINFO, the stack trace entry, or
 * the target that the constructor takes from the thread. Property enumeration is routed by filter
 * GUID. Most filters get register groups, which are re-read from the target on every request. The
 * locals-plus-args filter gets child expressions fetched from the target's expression proxy for
 * the frame's ID.
 */
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Internal.Services.Remote;
using Microsoft.VisualStudio.Debugger.Interop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    /// <note>Call Data/Variables/Locals (from C a programming perspective - not IDE perspective) are internally called "Frame"s</note>
    public class DebugFrame : IDebugStackFrame2
    {
        /// <summary>
        /// S_OK and S_FALSE are the COM HRESULT codes returned by the interface methods; S_FALSE
        /// marks requests this frame gives no result for.
        /// </summary>
        private const int S_OK = 0;
        private const int S_FALSE = 1;

        /// <summary>
        /// FRAMEINFO supplied by the creator; GetName, GetInfo, GetLanguageInfo and
        /// GetDebugProperty read it without changing it.
        /// </summary>
        private FRAMEINFO m_frameInfo;
        private DebugThread m_thread;
        /// <summary>
        /// IP feeds the address-based document context, File and Line the source position, and ID
        /// the lookup of child expressions in EnumProperties.
        /// </summary>
        public StackTraceInfo m_stackTraceInfo;
        public DebugTarget m_target;
        /// <summary>
        /// Created by the first GetCodeContext call and handed out again on later calls.
        /// </summary>
        private IDebugCodeContext2 m_codeContext;
        /// <summary>
        /// The three register groups from the latest register enumeration; each enumeration
        /// replaces the array.
        /// </summary>
        private DEBUG_PROPERTY_INFO[] m_registerGroupsInfo;

        public DebugFrame(DebugThread thread, FRAMEINFO info, StackTraceInfo stackTraceInfo)
        {
            Trace.WriteLine("**DebugFrame.DebugFrame() IP=" + stackTraceInfo.IP.ToString("X") +
                " FP=" + stackTraceInfo.FP.ToString("X") + "RP=" + stackTraceInfo.RP.ToString("X"));
            m_stackTraceInfo = stackTraceInfo;
            m_frameInfo = info;
            m_thread = thread;
            // The target is fetched from the thread once here, and every later member uses this
            // cached reference.
            m_target = m_thread.GetTargetObject();
        }

        #region Inherited from IDebugStackFrame2

        //Called frame from debugger
        public int GetCodeContext(out IDebugCodeContext2 ppCodeCxt)
        {
            // Creates the code context lazily, so repeated calls return the same object for this
            // frame.
            if (m_codeContext == null)
            {
                Trace.WriteLine("**Creating a new DebugCodeContext at current");
                m_codeContext = new DebugCodeContext(this);
            }

            ppCodeCxt = m_codeContext;

            return S_OK;
        }

        //Called from debugger to figure out the location of the current execution frame
        public int GetDocumentContext(out IDebugDocumentContext2 ppCxt)
        {
            // Without a source file only the instruction pointer identifies the location, so an
            // address-based document context is built instead of a file span.
            if (string.IsNullOrEmpty(m_stackTraceInfo.File))
            {
                ppCxt = new DebugDocumentContext(m_target, m_stackTraceInfo.IP);
            }
            else
            {
                TEXT_POSITION startPos = new TEXT_POSITION(), endPos = new TEXT_POSITION();
                startPos.dwLine = (uint)(m_stackTraceInfo.Line - 1);
                endPos.dwLine = (uint)(m_stackTraceInfo.Line - 1);
                startPos.dwColumn = 0;
                endPos.dwColumn = 512;
                ppCxt = new DebugDocumentContext(
                    m_stackTraceInfo.IP,
                    m_stackTraceInfo.File,
                    startPos,
                    endPos,
                    null);
            }

            return S_OK;
        }

        public int GetName(out string pbstrName)
        {
            pbstrName = m_frameInfo.m_bstrFuncName;
            return S_OK;
        }

        public int GetInfo(enum_FRAMEINFO_FLAGS dwFieldSpec, uint nRadix, FRAMEINFO[] pFrameInfo)
        {
            // Copies the whole stored FRAMEINFO whatever dwFieldSpec and nRadix ask for; the
            // caller must pass an array with at least one element.
            pFrameInfo[0] = m_frameInfo;
            return S_OK;
        }

        public int GetPhysicalStackRange(out ulong paddrMin, out ulong paddrMax)
        {
            Trace.WriteLine("**DebugFrame.GetPhysicalStackRange() - NOT IMPLEMENTED");
            throw new NotImplementedException(); // this one is NOT MANDATORY
        }

        public int GetExpressionContext(out IDebugExpressionContext2 ppExprCxt)
        {
            // A new expression context is built on each call from the thread and this frame's
            // stack trace entry.
            ppExprCxt = new DebugExpressionContext(m_thread, m_stackTraceInfo);
            return S_OK;
        }

        public int GetLanguageInfo(ref string pbstrLanguage, ref Guid pguidLanguage)
        {
            // The name is set before matching, so an unknown language still comes back under its
            // own name with pguidLanguage left as the caller passed it and S_FALSE returned.
            pbstrLanguage = m_frameInfo.m_bstrLanguage;
            if (m_frameInfo.m_bstrLanguage.Equals("C++"))
            {
                pbstrLanguage = "C++";
                pguidLanguage = GuidsList.guidLanguageCpp;
                Trace.WriteLine("**DebugFrame.GetLanguageInfo() for C++");
                return S_OK;
            }
            else if (m_frameInfo.m_bstrLanguage.Equals("AVRGCC"))
            {
                pbstrLanguage = "AVRGCC";
                pguidLanguage = GuidsList.guidLanguageAVRGcc;
                return S_OK;
            }

            Trace.WriteLine("**DebugFrame.GetLanguageInfo() - NOT IMPLEMENTED for language " + pbstrLanguage);

            return S_FALSE;
        }

        #endregion

        #region Local/Register Variable Inspector Support

        public int GetDebugProperty(out IDebugProperty2 ppProperty)
        {
            Trace.WriteLine("**DebugFrame.GetDebugProperty()");

            // The property carries only the function name, and dwFields marks just the name as
            // valid.
            DEBUG_PROPERTY_INFO propertyInfo = new DEBUG_PROPERTY_INFO { bstrName = m_frameInfo.m_bstrFuncName, dwFields = enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME };

            ppProperty = new DebugProperty(propertyInfo, m_target);

            return S_OK;
        }

        public int EnumProperties(enum_DEBUGPROP_INFO_FLAGS dwFields, uint nRadix, ref Guid guidFilter, uint dwTimeout, out uint elementsReturned, out IEnumDebugPropertyInfo2 enumObject)
        {
          
            // The register filter is checked first and fills both outputs through
            // CreateRegisterGroups.
            if (guidFilter == GuidsList.guidFilterRegisters)
            {
                Trace.WriteLine("**DebugFrame.EnumProperties() - registers flags");
                CreateRegisterGroups(out elementsReturned, out enumObject);
                return S_OK;
            }
            // Defaults for the branches below that return without results, so the outputs are set
            // whichever path is taken.
            elementsReturned = 0;
            enumObject = null;

            // The all-locals and all-locals-plus-args filters are answered with the same register
            // groups as the register filter.
            if (guidFilter == GuidsList.guidFilterAllLocals)
            {
                Trace.WriteLine("**DebugFrame.EnumProperties() - all locals flags - NOT IMPLEMENTED");
                CreateRegisterGroups(out elementsReturned, out enumObject);
                return S_OK;
            }

            if (guidFilter == GuidsList.guidFilterAllLocalsPlusArgs)
            {
                Trace.WriteLine("**DebugFrame.EnumProperties() - all locals plus args flags - NOT IMPLEMENTED");
                CreateRegisterGroups(out elementsReturned, out enumObject);
                return S_OK;
            }

            // Args alone and locals alone return S_FALSE with a count of 0 and a null enumerator.
            if (guidFilter == GuidsList.guidFilterArgs)
            {
                Trace.WriteLine("**DebugFrame.EnumProperties() - args flags - NOT IMPLEMENTED");
                return S_FALSE;
            }

            if (guidFilter == GuidsList.guidFilterLocals)
            {
                Trace.WriteLine("**DebugFrame.EnumProperties() - locals flags - NOT IMPLEMENTED");
                return S_FALSE;
            }

            if (guidFilter == GuidsList.guidFilterLocalsPlusArgs)
            {
                // The children are expression IDs under this frame's ID. Each is resolved through
                // GetContext and wrapped in a DebugExpressionProperty, whose info is built with
                // the caller's fields and radix. An empty list yields an empty array and a count
                // of 0.
                List<string> children = m_target.ExpressionsProxy.GetChildren(m_stackTraceInfo.ID);
                DEBUG_PROPERTY_INFO[] properties = new DEBUG_PROPERTY_INFO[children.Count];
                int i = 0;

                // fetch info and put in properties structure
                foreach (string childId in children)
                {
                    ExpressionInfo ei = m_target.ExpressionsProxy.GetContext(childId);
                    DebugExpressionProperty dProp = new DebugExpressionProperty(m_thread, m_stackTraceInfo, childId, ei.Expression, null);
                    properties[i++] = dProp.ConstructDebugPropertyInfo(dwFields, nRadix);
                }

                enumObject = new DebugPropertyInfoEnumDirect(properties);
                elementsReturned = (uint)children.Count;

                return S_OK;
            }
            else if (guidFilter == new Guid("38fc3258-d4d8-401e-a638-779a0145e906"))
            {
                // The literal GUID filter is also answered with the register groups.
                Trace.WriteLine("**DebugFrame.EnumProperties() - registers flags");
                CreateRegisterGroups(out elementsReturned, out enumObject);
                return S_OK;
            }

            // Any other filter returns S_FALSE with the zero count and null enumerator set above.
            Trace.WriteLine("**DebugFrame.EnumProperties() - asked for unknown property" + guidFilter.ToString());
            return S_FALSE;
        }
        #endregion
        #region Inherited from IDebugStackFrame

        public int GetThread(out IDebugThread2 ppThread)
        {
            Trace.WriteLine("**DebugFrame.GetThread()");
            ppThread = m_thread;
            return S_OK;
        }
        #endregion

        private void CreateRegisterGroups(out uint elementsReturned, out IEnumDebugPropertyInfo2 enumObject)
        {
            // Groups are rebuilt before counting, so the count matches the array being wrapped.
            EnsureRegistersGroupAreRead();

            elementsReturned = (uint)m_registerGroupsInfo.Length;
            enumObject = new DebugPropertyInfoEnumDirect(m_registerGroupsInfo);
        }

        private bool EnsureRegistersGroupAreRead()
        {
            // Register values are re-read from the target on each call, and the same dictionary is
            // given to all three groups.
            Dictionary<string, RegistersContext> registers = m_target.RefreshRegisters();

            enum_DBG_ATTRIB_FLAGS groupAttributes =
                enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_OBJ_IS_EXPANDABLE |
                enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_AUTOEXPANDED |
                enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_ACCESS_NONE |
                enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_TYPE_VOLATILE |
                enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_DATA;
            enum_DEBUGPROP_INFO_FLAGS groupFields =
                enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME |
                enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE |
                enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ATTRIB;

            // Three groups in a fixed order: CPU, device registers, then FP.
            DEBUG_PROPERTY_INFO[] groups = new DEBUG_PROPERTY_INFO[3];

            groups[0].bstrFullName = Resources.RegisterGroupCPU;
            groups[0].bstrName = groups[0].bstrFullName;
            groups[0].bstrType = Resources.RegisterGroupType;
            groups[0].dwAttrib = groupAttributes;
            groups[0].dwFields = groupFields;
            // DEBUG_PROPERTY_INFO is a struct, so groups[0] is passed as a copy holding only the
            // fields set above; fields set after this line would not reach the group object, and
            // the copy's pProperty is still null.
            groups[0].pProperty = new DebugPropertyRegisterGroup(groups[0], m_target, registers);

            groups[1].bstrFullName = Resources.RegisterGroupDeviceRegisters;
            groups[1].bstrName = groups[1].bstrFullName;
            groups[1].bstrType = Resources.RegisterGroupType;
            groups[1].dwAttrib = groupAttributes;
            groups[1].dwFields = groupFields;
            groups[1].pProperty = new DebugPropertyRegisterGroup(groups[1], m_target, registers);

            groups[2].bstrFullName = Resources.RegisterGroupFP;
            groups[2].bstrName = groups[2].bstrFullName;
            groups[2].bstrType = Resources.RegisterGroupType;
            // The FP group adds the read-only attribute to the attributes shared by all three
            // groups.
            groups[2].dwAttrib = groupAttributes | enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_READONLY;
            groups[2].dwFields = groupFields;
            groups[2].pProperty = new DebugPropertyRegisterGroup(groups[2], m_target, registers);

            // Kept for CreateRegisterGroups, which wraps this array and reports its length.
            m_registerGroupsInfo = groups;

            return true;
        }
    }
}
