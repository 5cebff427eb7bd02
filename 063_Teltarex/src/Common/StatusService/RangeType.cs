/*
 * Distinguishes a single value from a range, using explicit values 1 and 2 so that the default 0
 * matches neither.
 */
using System;

namespace Teltarex.Common.StatusService
{
    internal enum RangeType
    {
        Single = 1, Range = 2
    }
}
