/*
 * Builds the text frames sent to a station and parses its replies. PB supplies fixed and formatted
 * frames: B for broadcasts, PD for a data packet of tag payloads behind a hex length, H for
 * turning raw station bytes into frame text, and HexToBytes for the reverse direction.
 * ResultProcess.REA picks a result type from the frame's first character and splits the frame at
 * marker characters. GetResultEntities then reads fixed 18-character records from each segment.
 */
using telleLix.SDK.Core.Entity;
using telleLix.SDK.Core.Enum;
using System;
using System.Collections.Generic;
using System.Text;

namespace telleLix.SDK.Core.Data
{
    /// <summary>
    /// Communication protocol class: serial port communication data protocol, string construction
    /// </summary>
    static class PB
    {
        #region 反馈报文
        /// <summary>
        /// Feedback message
        /// </summary>
        internal static string D_R { get => $"{"ok"} \"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}\""; }
        #endregion

        #region E指令
        /// <summary>
        /// E instruction
        /// </summary>
        internal static byte[] D_E { get => Encoding.ASCII.GetBytes("$"); }
        #endregion

        #region F指令
        /// <summary>
        /// F instruction
        /// </summary>
        internal static string D_F { get => "?00000E009E7609FC0100"; }
        #endregion

        #region B指令
        /// <summary>
        /// B instruction
        /// </summary>
        private static string D_B
        { get => "@00004B{0}0000000001{1}1HT*04EA55A5{2:X2}HT#0D0006694433C8061E006402A3A4HT!06000669000630"; }

        /// <summary>
        /// Feedback returns the fixed D_F frame. Other options fill D_B with 09, the power flag and
        /// the option's numeric value in two hex digits, so DisplayID gives AA.
        /// </summary>
        internal static string B(BroadcastOption option, bool isHighPower)
        {
            if (option == BroadcastOption.Feedback)
            {
                return D_F;
            }
            return string.Format(D_B, "09", isHighPower ? "1" : "0", Convert.ToInt32(option));
        }
        #endregion

        /// <summary>
        /// Data packet frame
        /// </summary>
        internal static string PD(string stationID, int c, string firstID, int offset, bool ignoreBind, bool higherPower, List<TagEntity> lst)
        {
            // The body is the first ID, the offset as four hex digits, four flag digits, then each
            // tag's Data in list order. Trailing '|' characters are trimmed, and the frame is '@'
            // plus the body length in six hex digits; a 40-character body starts with @000028.
            StringBuilder s = new StringBuilder();
            s.AppendFormat("{0}{1:X4}{2}", firstID, offset, Flags(ignoreBind, c, higherPower));
            lst.ForEach(x => s.Append(x.Data));
            string g = s.ToString().TrimEnd('|');
            return string.Format("@{0:X6}{1}", g.Length, g);
        }
        /// <summary>
        /// Four 0/1 digits: ignoreBind, a constant 1, higherPower and t. With only ignoreBind set,
        /// this gives 1100.
        /// </summary>
        private static string Flags(bool ignoreBind, int c, bool higherPower, bool t = false)
        {
            return string.Format("{0}{1}{2}{3}", ignoreBind ? 1 : 0, 1, higherPower ? 1 : 0, t ? 1 : 0);
        }
        /// <summary>
        /// Turns the bytes read from a station into the frame text that ResultProcess.REA reads.
        /// </summary>
        internal static string H(byte[] buffer)
        {
            // For this header byte, five leading bytes are skipped and each full 9-byte record
            // becomes 18 hex characters. A 23-byte buffer gives two records and @0024, and REA
            // drops those four length digits. Bytes short of a full record are dropped, and an
            // empty buffer throws.
            if (buffer[0] == 0x23)
            {
                StringBuilder s = new StringBuilder();
                for (int i = 0; i < (buffer.Length - 5) / 9; i++)
                {
                    int d = i * 9 + 5;
                    s.AppendFormat("{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}{5:X2}{6:X2}{7:X2}{8:X2}", buffer[d], buffer[d + 1], buffer[d + 2], buffer[d + 3], buffer[d + 4], buffer[d + 5], buffer[d + 6], buffer[d + 7], buffer[d + 8]);
                }
                string g = s.ToString();
                return $"@{g.Length.ToString("X4")}{g}";
            }
            else if (buffer[0] == 0x47)
            {
                return Encoding.ASCII.GetString(buffer);
            }
            else
            {
                return Encoding.ASCII.GetString(buffer);
            }

        }

        /// <summary>
        /// Reads two hex digits per byte; an odd-length string makes the last Substring throw.
        /// </summary>
        internal static byte[] HexToBytes(string hex)
        {
            byte[] data = new byte[hex.Length / 2];
            for (int c = 0; c < hex.Length; c += 2)
                data[c / 2] = Convert.ToByte(hex.Substring(c, 2), 16);
            return data;
        }
    }
    internal static class ResultProcess
    {
        /// <summary>
        /// REA's parsing loop runs under this lock, one call at a time.
        /// </summary>
        private static object _locker = new object();
        private readonly static Func<string, int> ParseToken = (string data) => int.Parse(data, System.Globalization.NumberStyles.HexNumber);
        /// <summary>
        /// 78, hex 4E, is also the value ToSignal treats as failure.
        /// </summary>
        private readonly static Func<byte, TagStatus> ToTagStatus = (byte value) => {
            switch (value)
            {
                case 78: return TagStatus.Faild;
                case 84: return TagStatus.Success;
                case 225: return TagStatus.ERRE1;
                case 226: return TagStatus.ERRE2;
                case 227: return TagStatus.ERRE3;
                case 228: return TagStatus.ERRE4;
                case 229: return TagStatus.ERRE5;
                case 230: return TagStatus.ERRE6;
                default: return TagStatus.Unknow;
            }
        };
        private readonly static Func<string, int> ParseTemperature = (string t) => int.Parse(t, System.Globalization.NumberStyles.HexNumber);
        /// <summary>
        /// Reads a byte as two's complement, so 200 becomes -56.
        /// </summary>
        private readonly static Func<int, int> ToSigned = (int t) => ((t > 127) ? t - 256 : t);
        #region REA
        /// <summary>
        /// A '?' first character returns a heartbeat with no results at once. Data shorter than 23
        /// characters returns its type with an empty list, and empty data throws at data[0].
        /// </summary>
        public static Event.ResultEventArgs REA(string ap, string shop, string data)
        {
            ResultType type;

            switch (data[0])
            {
                case '?'://反馈帧
                    type = ResultType.Heartbeat;
                    return new Event.ResultEventArgs(ap, shop, new List<ResultEntity>(), type);
                case '&':
                    type = ResultType.Monitor;
                    break;
                case '#':
                case '@':
                default:
                    type = ResultType.SendData;
                    break;
            }

            if ((data.Length) < 23)
                return new Event.ResultEventArgs(ap, shop, new List<ResultEntity>(), type);
            List<ResultEntity> lst = new List<ResultEntity>();
            StringBuilder res = new StringBuilder();
            lock (_locker)
            {
                // Each marker character closes the segment collected so far; the marker itself is
                // not kept.
                foreach (var item in data)
                {
                    switch (item)
                    {
                        case '&':
                        case '?':
                        case '@':
                        case '#':
                            // Segments need at least 22 characters here, as in the tail check below;
                            // that leaves at least 18 characters, one record, after the prefix.
                            if (res.Length >= 22)
                            {
                                // Substring(4) drops the segment's first four characters, such as
                                // the length digits H writes.
                                lst.AddRange(GetResultEntities(res.ToString().Substring(4)));
                            }
                            res.Clear();
                            break;
                        default:
                            res.Append(item);

                            break;
                    }

                }
                // The last segment has no marker after it, so it is handled here with the same
                // 22-character rule.
                if (!(res.Length < 22))
                {
                    lst.AddRange(GetResultEntities(res.ToString().Substring(4)));
                }
                res.Clear();
            }

            var resultArgs = new Event.ResultEventArgs(ap, shop, lst, type);
            return resultArgs;
        }


        /// <summary>
        /// 获取数据
        /// </summary>
        private static List<ResultEntity> GetResultEntities(string data)
        {
            try
            {
                List<ResultEntity> resultEntities = new List<ResultEntity>();
                // Record layout, all in hex: 0-3 token, 4-9 tag ID, 10-11 signal, 12-13 status,
                // 14-15 power, 16-17 temperature. Characters past the last full record are
                // ignored.
                int length = data.Length / 18;
                for (int i = 0; i < length; i++)
                {
                    string datum = data.Substring(i * 18, 18);
                    var entity = new ResultEntity()
                    {
                        Token = ParseToken(datum.Substring(0, 4)),//响应时的顺序号
                        TagID = datum.Substring(4, 6), //电子价签ID
                        PowerValue = ToPower(datum.Substring(14, 2)),//电量值
                        Temperature = ToSigned(ParseTemperature(datum.Substring(16))), //温度值
                        TagStatus = ToTagStatus(Convert.ToByte(datum.Substring(12, 2), 16)),//应答的价签工作状态
                        Signal = ToSignal(datum.Substring(12, 2), datum.Substring(10, 2))
                    };
                    resultEntities.Add(entity);
                }
                return resultEntities;
            }
            catch (Exception ex)
            {
                // One bad record discards every record from this segment, not just itself.
                LogHelper.Error("Invalid data:" + data, ex);
                return new List<ResultEntity>();
            }
        }
        private static int ToSignal(string tagStatus, string signal)
        {
            // Failure status gives 0; otherwise a signal byte s maps to -(254 - s), so C8 (200)
            // gives -54.
            return tagStatus == "4E" ? 0 : -(255 - Convert.ToByte(signal, 16) - 1);
        }
        private static decimal ToPower(string value)
        {
            // The hex value is in tenths, so 1E (30) gives 3.0. Anything below 1.5 or above 3.4 is
            // reported as 3.5.
            decimal v = (decimal)Convert.ToInt32(value, 16) / 10;
            if ((v < new decimal(1.5) || v > new decimal(3.4))) return new decimal(3.5);
            return v;
        }
        #endregion
    }
}
