/*
 * Value 3 is skipped: Error is 4, so (StationStatus)3 has no name.
 */
using System;

namespace telleLix.SDK.Core.Enum
{
    public enum StationStatus
    {
        Offline = 0,
        Online = 1,
        Working = 2,
        Error =4
    }
}
