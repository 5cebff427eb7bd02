/*
 * Declares a COM interface, matched by its Guid attribute, for showing a help topic by F1 keyword.
 * TypeIdentifier and ComImport make it an embedded interop type, and the call is dispatched
 * through DispId 10 with the keyword marshalled as a BSTR.
 */
namespace Microsoft.VisualStudio.VSHelp
{
   [System.Runtime.InteropServices.Guid("4A791148-19E4-11D3-B86B-00C04F79F802")]
    [System.Runtime.InteropServices.TypeIdentifier]
   [System.Runtime.InteropServices.ComImport()]
    public interface Help
   {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      [System.Runtime.InteropServices.DispId(10)]
      void DisplayTopicFromF1Keyword([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pszKeyword);
   }
}
