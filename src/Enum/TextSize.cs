/*
 * Numbers fourteen members from 0 to 13 without gaps; each value is its declaration index, not the
 * figure in its name, e.g. u7px is 0.
 */
using System;

namespace telleLix.SDK.Core.Enum
{
    public enum TextSize
    {
        u7px = 0,
        u12px = 1,
        u16px = 2,
        u24px = 3,
        u32px = 4,
        u48px = 5,
        u64px = 6,
        u96px = 7,
        u128px = 8,
        u160px = 9,
        u192px = 10,
        u256px = 11,
        u320px = 12,
        u384px = 13
    }
}
