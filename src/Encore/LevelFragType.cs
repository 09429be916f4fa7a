/*
 * Six single-bit flags, one per fragment kind, combine into one mask; no flag is zero.
 */
using System;

namespace ETModel.Encore
{
    [Flags]
    public enum LevelFragType
    {
        One = 1 << 0,
        Two = 1 << 1,
        Three = 1 << 2,
        Four = 1 << 3,
        Five = 1 << 4,
        Six = 1 << 5,

    }
}
