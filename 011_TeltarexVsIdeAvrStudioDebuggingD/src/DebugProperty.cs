/*
 * Fixed property holding a prebuilt DEBUG_PROPERTY_INFO. GetPropertyInfo returns that stored
 * record whatever fields or radix are requested, and the constructor points its pProperty back at
 * this instance. It reports no children and refuses value edits, returning S_FALSE from its two
 * virtual methods so subclasses can override them. Its memory context is built with address 0, the
 * 'data' space and bounds 0 to 0xFFFFFFFF.
 */
using System;
using Microsoft.VisualStudio.Debugger.Interop;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
	//------------------------------------------------------------------------
	// DebugProperty represents a set of information related to a variable, with 
	// methods defined to allow the examination, editing, and enumeration of 
	// the properties children.  All debugging engines will contain an implementation 
	// of IDebugProperty2 regardless of what language is being debugged.
	//------------------------------------------------------------------------
    internal class DebugProperty : IDebugProperty2
    {
        /// <summary>
        /// DEBUG_PROPERTY_INFO is a struct, so setting pProperty in the constructor changes only
        /// this copy, not the caller's.
        /// </summary>
        protected DEBUG_PROPERTY_INFO m_info;
        protected DebugTarget m_target;


        public DebugProperty(DEBUG_PROPERTY_INFO info, DebugTarget target)
        {
            m_info = info;
            // So the record returned later names this object as its property.
            m_info.pProperty = this;
            m_target = target;
        }

        public int GetDerivedMostProperty(out IDebugProperty2 ppDerivedMost)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public int GetExtendedInfo(ref Guid guidExtendedInfo, out object pExtendedInfo)
        {
            
            pExtendedInfo = null;
            throw new System.Exception("The method or operation is not implemented.");
        }

        public int GetMemoryBytes(out IDebugMemoryBytes2 ppMemoryBytes)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public int GetMemoryContext(out IDebugMemoryContext2 ppMemory)
        {
            // Each call builds a new context; the target is the only input that varies between
            // instances.
            ppMemory = new DebugMemoryContext(m_target, 0, "data", 0, 0xFFFFFFFF);
            return VSConstants.S_OK;
        }

        virtual public int EnumChildren(enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix, ref Guid guidFilter, enum_DBG_ATTRIB_FLAGS dwAttribFilter, string pszNameFilter, uint dwTimeout, out IEnumDebugPropertyInfo2 ppEnum)
        {
            // No children by default; subclasses override this to make a property expandable.
            ppEnum = null;
            return VSConstants.S_FALSE;
        }

        public int GetParent(out IDebugProperty2 ppParent)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public int GetPropertyInfo(enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix, uint dwTimeout, IDebugReference2[] rgpArgs, uint dwArgCount, DEBUG_PROPERTY_INFO[] pPropertyInfo)
        {
            rgpArgs = null;
            dwArgCount = 0;
            // The stored record is copied into the caller's first slot without applying dwFields
            // or dwRadix.
            pPropertyInfo[0] = m_info;

            return (VSConstants.S_OK);
        }

        public int GetReference(out IDebugReference2 ppReference)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public int GetSize(out uint pdwSize)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public int SetValueAsReference(IDebugReference2[] rgpArgs, uint dwArgCount, IDebugReference2 pValue, uint dwTimeout)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// S_FALSE reports the value as not set; subclasses may override this to allow editing.
        /// </summary>
        virtual public int SetValueAsString(string pszValue, uint dwRadix, uint dwTimeout)
        {
            return VSConstants.S_FALSE;
        }
    }
}
