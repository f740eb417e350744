/*
 * Maps each ESLType name to a fixed integer code; the codes rise in declaration order but leave
 * gaps, and the last code jumps to 255.
 */
using System;

namespace telleLix.SDK.Core.Enum
{
    public enum ESLType
    {
        ESL154R = 0,
        ESL213R = 1,
        ESL213 = 2,
        ESL213Y = 3,
        ESL290R = 4,
        ESL290 = 5,
        ESL290Y = 6,
        ESL420R = 7,
        ESL420Y = 8,
        ESL750R = 9,
        ESL750 = 10,
        SEG680 = 11,
        /// <summary>
        /// Code 12 is unused, so (ESLType)12 compiles but matches no name and Enum.IsDefined
        /// returns false; 19, 22, 24 and 28 to 30 are skipped in the same way.
        /// </summary>
        ESL1250R = 13,
        ESL420 = 14,
        ESL266R = 15,
        ESL580R = 16,
        ESL213RH = 17,
        ESL154RH = 18,
        ESL154 = 20,
        ESL750Y = 21,
        ESL213N = 23,
        ESL437R = 25,
        ESL1160R = 26,
        ESL750RP = 27,
        ESL750RM = 31,
        TFT1010A = 32,
        TFT1010B = 33,
        TFT700 = 34,
        ESL213HL = 35,
        ESL213H = 36,
        ESL420RW = 37,
        ESL430R = 38,
        SEG773 = 39,
        ESL750RH = 40,
        ESL750RM2 = 41,
        ESL290RL = 42,
        SEG680Old = 255

    }
}
