/*
 * Values are not declared in numeric order, and no code falls between 6 and 0xF0.
 */
using System;

namespace telleLix.SDK.Core.Enum
{
    public enum FieldType
    {
        None = 0,
        Text = 1,
        Line = 2,
        Price = 3,
        Barcode = 4,
        TFT = 6,
        Qrcode = 0xFE,
        Image = 0xFF,
        ExImage = 0xF0,
        Rectangle = 0xF1,
        Segment = 5
    }
}
