/*
 * Flag bits 0x4000 and 0x8000 do not overlap, so both can be combined by OR.
 */
using System;

namespace UILib.Utils.Interop.Enums
{
    [Flags]
    public enum FreeTypes
    {
        Decommit = 0x4000,
        Release = 0x8000,
    }
}
