using System;
using telleLix.SDK.Core.Data;
using telleLix.SDK.Core.Enum;

namespace telleLix.SDK.Core.Entity
{
    /// <summary>
    /// TFT标签图片实体
    /// </summary>
    [Serializable]
    public class TFTEntity : DataEntity
    {
        /// <summary>
        /// 灯开关
        /// </summary>
        public bool Light_Switch { get; set; } = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TFTEntity()
        {
        }

        /// <summary>
        /// This constructor takes its arguments in the order id, key, video, confirm.
        /// </summary>
        public TFTEntity(string id, string key, string video, string confirm)
        {
            WiFi_ID = id;
            WiFi_Key = key;
            Confirm_Url = confirm;
            Video_Url = video;
        }

        public override Object Data { get; set; }

        private string _wiFi_ID;

        /// <summary>
        /// WiFi 账号
        /// </summary>
        public string WiFi_ID
        {
            // The getter returns the encoded "SSID=...;" record, not the raw value, so reading and
            // then writing the property would wrap it twice.
            get => Code.ToUnicode1("SSID=" + _wiFi_ID + ";");
            set => _wiFi_ID = value;
        }

        private string _wiFi_Key;

        /// <summary>
        /// WiFi 密码
        /// </summary>
        public string WiFi_Key
        {
            get => Code.ToUnicode1("PWD=" + _wiFi_Key + ";");
            set => _wiFi_Key = value;
        }

        private string _video_Url;

        /// <summary>
        /// 视频地址
        /// </summary>
        public string Video_Url
        {
            get => Code.ToUnicode1("HTTP=" + _video_Url + ";");
            set => _video_Url = value;
        }

        private string _confirm_Url;

        /// <summary>
        /// 视频上传完毕确认URL
        /// </summary>
        public string Confirm_Url
        {
            get => Code.ToUnicode1("COM=" + _confirm_Url + ";");
            set => _confirm_Url = value;
        }

        /// <summary>
        /// 标签类型
        /// </summary>
        internal override FieldType Field => FieldType.TFT;

        /// <summary>
        /// 是文本格式?
        /// </summary>
        internal override bool IsText => true;

        /// <summary>
        /// 设置PData
        /// </summary>
        /// <param name="type"></param>
        /// <param name="pattern"></param>
        internal override void SetPData(ESLType type, Pattern pattern)
        {
            // The records are sent in the fixed order E001 SSID, E002 password, E003 confirm URL,
            // E004 video URL. Each length byte is (hex length + 10) / 2 and must fit in two hex
            // digits, so a record holds at most 125 characters with its name and ';'.
            foreach (string record in new[] { WiFi_ID, WiFi_Key, Confirm_Url, Video_Url })
            {
                if ((record.Length + 10) / 2 > 0xFF) throw new SDKException(Result.InvalidLength, "INVALID_LENGTH: A TFT record must be at most 125 characters");
            }
            PData = string.Format("{0:X2}000000E001{1}", (WiFi_ID.Length + 10) / 2, WiFi_ID) +
                   string.Format("{0:X2}000000E002{1}", (WiFi_Key.Length + 10) / 2, WiFi_Key) +
                   string.Format("{0:X2}000000E003{1}", (Confirm_Url.Length + 10) / 2, Confirm_Url) +
                   string.Format("{0:X2}000000E004{1}", (Video_Url.Length + 10) / 2, Video_Url);
        }
    }
}
