/*
 * Declares several small enums with explicit values; all but PriceSize and Result number from 0
 * without gaps, so each value matches its declaration index.
 */
namespace telleLix.SDK.Core.Enum
{
    public enum FontColor
    {
        Black = 0,
        Red = 1
    }

    public enum ImageType
    {
        Image = 0,
        ImageX2 =1,
        ImagePart = 2

    }
    public enum LineType
    {
        Hline = 0,
        Vline =1
    }
    public enum OperationCode
    {
        SendData =0,
        Broadcast =1,
        FuncStatus =2
    }

    public enum PageIndex
    {
        P0 =0,
        P1 = 1,
        P2 = 2,
        P3 = 3
    }
    public enum Pattern
    {
        UpdateDisplay =0,
        UpdateDisplayPart = 1,
        Update =2,
        Display =3,
        DisplayInfor =4,
        Clean =5,
        Check =6
    }

    /// <summary>
    /// The values rise from Empty at 0 to Full at 4, so comparing two Power values with &lt; or
    /// &gt; follows declaration order.
    /// </summary>
    public enum Power
    {
        Empty = 0,
        Lower = 1,
        Half = 2,
        High = 3,
        Full =4
    }
    /// <summary>
    /// p24_9px is written as decimal 40, which is 0x28, and p144_48px as 50, which is 0x32, so the
    /// codes run without gaps from 0x20 to 0x34; default(PriceSize) is 0, which matches no member.
    /// </summary>
    public enum PriceSize
    {
        p24_12px = 0x20,
        p28_14px = 0x21,
        p32_16px = 0x22,
        p36_18px = 0x23,
        p40_20px = 0x24,
        p48_24px = 0x25,
        p56_28px = 0x26,
        p64_32px = 0x27,
        p24_9px = 40,
        p32_12px = 0x29,
        p40_15px = 0x2a,
        p48_18px = 0x2b,
        p56_21px = 0x2c,
        p64_24px = 0x2d,
        p80_30px = 0x2e,
        p96_36px = 0x2f,
        p112_42px = 0x30,
        p128_48px = 0x31,
        p144_48px = 50,
        p160_48px = 0x33,
        p192_48px = 0x34
    }

    public enum QrcodeType
    {
        Qrcode = 0,
        QrcodeX2 = 1
    }
    public enum RectangleType
    {
        Fill = 0,
        Border =1
    }
    /// <summary>
    /// No member is 0, so default(Result), such as an unassigned field, matches no name; OK is 33,
    /// so a success test must compare with Result.OK rather than with zero.
    /// </summary>
    public enum Result
    {
        Abord = 1,
        AccessDenied = 2,
        DuplicateFlashTimes = 3,
        DuplicateStationID = 4,
        DuplicateTagID = 5,
        EmptyData = 6,
        Fail = 7,
        False = 8,
        Handle = 9,
        InvalidArg = 10,
        InvalidBarcodeSize = 11,
        InvalidCount = 12,
        InvalidData = 13,
        InvalidDisplay = 14,
        InvalidFeild = 15,
        InvalidFont = 16,
        InvalidServiceCode = 17,
        InvalidLength = 18,
        InvalidFlashCount = 19,
        InvalidOffset = 20,
        InvalidPattern = 21,
        InvalidPointer = 22,
        InvalidPort = 23,
        InvalidResources = 24,
        InvalidFilePath = 25,
        InvalidSetting = 26,
        InvalidStationID = 27,
        InvalidTagID = 28,
        InvalidX = 29,
        InvalidY = 30,
        NoInterface = 31,
        NotImplemented = 32,
        OK = 33,
        OutOfMemory = 34,
        ServerBusy = 35,
        StartFailed = 36,
        StationBusy = 37,
        UnexpectedFailure = 38,
        UnregisteredStation = 39,
        InvalidShopCode = 40,
        OverflowCheck = 41
    }
}
