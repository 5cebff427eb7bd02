/*
 * Declares local COM interop interfaces for the parts of the Visual Studio automation model used
 * here: projects and their items, the UI hierarchy tree, windows and the top-level DTE object.
 * Each interface is marked ComImport and TypeIdentifier with the Guid of the real COM interface.
 * The runtime therefore treats it as equivalent to the matching type, and calls on a live object
 * go straight to COM. Only the members listed here can be called. Strings cross as BSTR,
 * collection indexes as VARIANT, and enumeration goes through a marshaler that wraps the COM
 * enumerator.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EnvDTE
{
    /// <summary>
    /// The Guid must equal the real interface's identifier; if it differs, type equivalence fails
    /// and casting a live project object to this interface fails.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("866311e6-c887-4143-9833-645f5b93f6f1"), DefaultMember("Name")]
    [CompilerGenerated]
    public interface Project
    {
        [DispId(0)]
        string Name
        {
            // The getter and setter share dispatch ID 0, the default member that DefaultMember
            // also names. The runtime supplies the body, so there is no managed code behind it.
            [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Returns the project's underlying automation object as an IDispatch pointer, so callers
        /// must cast it or use late binding to reach its members.
        /// </summary>
        [DispId(0xcd)]
        object Object
        {
            [DispId(0xcd), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }

        /// <summary>
        /// Read-only here because only a getter is declared.
        /// </summary>
        [DispId(0xd1)]
        string FullName
        {
            [DispId(0xd1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// FileName is optional; when a caller leaves it out, the declared default is passed to
        /// COM.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0xd7)]
        void Save([MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string FileName);
    }

    /// <summary>
    /// Exposes only the item's name; any other member of the real interface cannot be reached
    /// through this type.
    /// </summary>
    [DefaultMember("Name"), TypeIdentifier, Guid("0b48100a-473e-433c-ab8f-66b9739ab620")]
    [CompilerGenerated, ComImport]
    public interface ProjectItem
    {
        [DispId(0)]
        string Name
        {
            [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }

    [DefaultMember("Item"), ComImport, TypeIdentifier, Guid("e3ec0add-31b3-461f-8303-8a5e6931257a")]
    [CompilerGenerated]
    public interface Projects : IEnumerable
    {
        /// <summary>
        /// The index is marshaled as a VARIANT, so either a number or a name string can be passed.
        /// </summary>
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Project Item([MarshalAs(UnmanagedType.Struct), In] object index);
        /// <summary>
        /// Dispatch ID -4 is the standard COM enumeration ID. The named custom marshaler turns the
        /// COM enumerator into an IEnumerator so foreach can walk the collection. "new" hides the
        /// inherited IEnumerable method so this COM-backed one is used.
        /// </summary>
        [DispId(-4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    [TypeIdentifier, Guid("72a2a2ef-c209-408c-a377-76871774adb7"), ComImport, DefaultMember("DoDefaultAction")]
    [CompilerGenerated]
    public interface UIHierarchy
    {
        [DispId(2)]
        Window Parent
        {
            [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Top-level nodes of the tree; each item's own UIHierarchyItems gives the next level down.
        /// </summary>
        [DispId(3)]
        UIHierarchyItems UIHierarchyItems
        {
            [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Dispatch ID 0 makes this the default member, matching the interface's DefaultMember
        /// attribute.
        /// </summary>
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void DoDefaultAction();
    }

    [ComImport, Guid("fbd0d024-09cd-4d9f-9e2b-cacd628426a5"), DefaultMember("Name"), TypeIdentifier]
    [CompilerGenerated]
    public interface UIHierarchyItem
    {
        [DispId(0)]
        string Name
        {
            [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(3)]
        UIHierarchyItems UIHierarchyItems
        {
            [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The vsUISelectionType argument decides how the item's selection state changes.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Select([In] vsUISelectionType How);
    }

    [CompilerGenerated, DefaultMember("Item"), TypeIdentifier, Guid("db8406b0-a916-449c-a277-bb04028f4394"), ComImport]
    public interface UIHierarchyItems : IEnumerable
    {
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        UIHierarchyItem Item([MarshalAs(UnmanagedType.Struct), In] object index);
        /// <summary>
        /// Same enumeration route as the project collection, so foreach over a level yields
        /// UIHierarchyItem objects from COM.
        /// </summary>
        [DispId(-4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    [TypeIdentifier, Guid("0beab46b-4c07-4f94-a8d7-1626020e4e53"), ComImport, DefaultMember("Caption")]
    [CompilerGenerated]
    public interface Window
    {
        /// <summary>
        /// Makes this window the active one.
        /// </summary>
        [DispId(0x83), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Activate();

        [DispId(0)]
        string Caption
        {
            [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }

    /// <summary>
    /// Only the Name property of the top-level automation object is declared, so nothing else on it
    /// can be called through this type.
    /// </summary>
    [DefaultMember("Name"), TypeIdentifier, Guid("04a72314-32e9-48e2-9b87-a63603454f3e"), ComImport]
    [CompilerGenerated]
    public interface _DTE
    {
        [DispId(0)]
        string Name
        {
            [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
