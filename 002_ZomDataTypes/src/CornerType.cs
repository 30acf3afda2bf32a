/*
 * Bit flags for corner sides; for example, East|North gives 10.
 */
using System;

namespace ZomDataTypes
{
    [FlagsAttribute]
    public enum CornerType
    {
        None = 0,
        East = 2,
        West = 4,
        North = 8,
        South = 16
    }
}
