/*
 * Describes the image a caller asks for when it passes this struct by value to
 * IVsImageService2.GetImage: logical size, DPI, data format, image type and flags.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Imaging.Interop
{
    /// <summary>
    /// Sequential layout with Pack = 8 keeps the field order and alignment of the native struct, so
    /// fields must not be reordered.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    [TypeIdentifier("EC05985A-3DBD-49E4-B02A-8C111AD14285", "Microsoft.VisualStudio.Imaging.Interop.ImageAttributes")]
    public struct ImageAttributes
    {
        /// <summary>
        /// Callers set this to Marshal.SizeOf of this struct, as HelpSearchProvider does.
        /// </summary>
        public int StructSize;
        public uint Flags;
        public int LogicalWidth;
        public int LogicalHeight;
        public int Dpi;
        public uint Format;
        public uint ImageType;
        public uint Background;
        public uint GrayscaleBiasColor;
        public int HighContrast;
    }
}
