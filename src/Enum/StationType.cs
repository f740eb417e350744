/*
 * Data is 0, so default(StationType) is Data.
 */
using System;

namespace telleLix.SDK.Core.Enum
{
    public enum StationType
    {
        Data = 0,
        Monitor = 1
    }
}
