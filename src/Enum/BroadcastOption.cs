namespace telleLix.SDK.Core.Enum
{
    /// <summary>
    /// Broadcast Option
    /// </summary>
    public enum BroadcastOption
    {
        /// <summary>
        /// 显示基本信息
        /// </summary>
        /// <remarks>(hex:Hex Code:0xA1)</remarks>
        DisplayInfor = 0xA1,
        /// <summary>
        /// 清屏
        /// </summary>
        /// <remarks>(hex:0xA2)</remarks>
        Clean = 0xA2,
        /// <summary>
        /// 显示存储组01 缓存
        /// </summary>
        /// <remarks>(hex:0xA3)</remarks>
        DisplayCache0 = 0xA3,
        /// <summary>
        /// 显示存储组02 缓存
        /// </summary>
        /// <remarks>(hex:0xA4)</remarks>
        DisplayCache1 = 0xA4,
        /// <summary>
        /// 显示存储组03 缓存
        /// </summary>
        /// <remarks>(hex:0xA5)</remarks>
        DisplayCache2 = 0xA5,
        /// <summary>
        /// 显示存储组04 缓存
        /// </summary>
        /// <remarks>(hex:0xA6)</remarks>
        DisplayCache3 = 0xA6,
        /// <summary>
        /// 显示ID
        /// </summary>
        /// <remarks>(hex:0xAA)</remarks>
        DisplayID = 0xAA,

        /// <summary>
        /// 打開指示燈LED
        /// </summary>
        LED_ON = 0xAC,

        /// <summary>
        /// 關閉指示燈LED
        /// </summary>
        LED_OFF = 0xAD,

        /// <summary>
        /// If the frame on which an error occurred is a broadcast frame, a reverse response frame is returned.
        /// </summary>
        Feedback = 0xFF,
    }
}
