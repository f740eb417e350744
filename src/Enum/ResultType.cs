/*
 * Numbers five members consecutively from 0 to 4.
 */
using System;

namespace telleLix.SDK.Core.Enum
{
    public enum ResultType
    {
        SendData = 0,
        Broadcast = 1,
        Feedback = 2,
        Monitor = 3,
        Heartbeat = 4
    }
}
