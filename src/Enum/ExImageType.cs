/*
 * Numbers nine members consecutively from 0 to 8, so any int in that range casts to a named
 * member.
 */
using System;

namespace telleLix.SDK.Core.Enum
{
    public enum ExImageType
    {
        FloydSteinbergDithering = 0,
        BurksDithering = 1,
        JarvisJudiceNinkeDithering = 2,
        StuckiDithering = 3,
        Sierra3Dithering = 4,
        Sierra2Dithering = 5,
        SierraLiteDithering = 6,
        AtkinsonDithering = 7,
        RandomDithering = 8
    }
}
