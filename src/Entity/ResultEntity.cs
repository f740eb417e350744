using System;
using telleLix.SDK.Core.Enum;

namespace telleLix.SDK.Core.Entity
{
    /// <summary>
    /// 标签返回信息
    /// </summary>
    [Serializable]
    public sealed class ResultEntity
    {
        /// <summary>
        /// 标签ESL ID
        /// </summary>
        public string TagID { set; get; }

        /// <summary>
        /// 标签响应状态
        /// </summary>
        public TagStatus TagStatus { set; get; }

        /// <summary>
        /// 电量等级
        /// </summary>
        public Power PowerLevel
        {
            get
            {
                // Thresholds in volts: 2.8 and up is Full, 2.6 to 2.8 is High, 2.4 to 2.6 is
                // Lower, and anything less is Empty.
                if (PowerValue >= 2.8M)
                    return Power.Full;
                else if (PowerValue < 2.8M && PowerValue >= 2.6M)
                    return Power.High;
                else if (PowerValue < 2.6M && PowerValue >= 2.4M)
                    return Power.Lower;
                else
                    return Power.Empty;
            }
        }

        /// <summary>
        /// 电量值
        /// </summary>
        public decimal PowerValue { set; get; }

        /// <summary>
        /// 信号强度
        /// </summary>
        public int Signal { set; get; } = -256;

        /// <summary>
        /// 标签温度
        /// </summary>
        public int Temperature { set; get; } = 0;

        /// <summary>
        /// 令牌
        /// </summary>
        public int Token { set; get; }
    }
}
