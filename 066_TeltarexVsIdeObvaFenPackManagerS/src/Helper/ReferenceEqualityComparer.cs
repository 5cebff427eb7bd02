/*
 * Compares instances of a reference type by identity only, ignoring any Equals or GetHashCode
 * override on T; PackService keys its per-project manager cache with it.
 */
namespace Teltarex.VsIde.ObvaFen.PackManagerService.Helper
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    internal class ReferenceEqualityComparer<T> : IEqualityComparer<T> where T : class
    {
        public int GetHashCode(T value)
        {
            return RuntimeHelpers.GetHashCode(value);
        }

        public bool Equals(T left, T right)
        {
            return ReferenceEquals(left, right);
        }
    }
}
