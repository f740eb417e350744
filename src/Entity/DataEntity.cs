using System;
using System.Drawing;
using telleLix.SDK.Core.Data;
using telleLix.SDK.Core.Enum;

namespace telleLix.SDK.Core.Entity
{
    [Serializable]
    public abstract class DataEntity : IDisposable
    {
        #region Properties
        /// <summary>
        /// The Section ID to display content.
        /// </summary>
        public uint ID { get; set; } = 1;
        /// <summary>
        /// The offset pixel position from top, will align automatically if this value lower than 1.
        /// </summary>
        public uint Top { get; set; } = 1;
        /// <summary>
        /// The offset pixel position from left, will align automatically if this value lower than 1.
        /// </summary>
        public uint Left { get; set; } = 1;
        /// <summary>
        /// The display color, only for ESL 2.2” or higher and have color supported.
        /// </summary>
        public FontColor Color { get; set; } = FontColor.Black;
        /// <summary>
        /// Gets or sets reverse color, only for ESL 2.2” or higher and have color supported.
        /// </summary>
        public bool InvertColor { get; set; } = false;
        #endregion

        #region Internal Properties
        internal abstract FieldType Field { get; }
        /// <summary>
        /// Counts hex characters, not bytes. It is only valid after SetPData has set PData.
        /// </summary>
        internal int Length => PData.Length;
        /// <summary>
        /// Six hex characters: Top in three digits with its first digit moved to the end, then Left
        /// in three digits. For example, Top 0x123 and Left 5 give "231005".
        /// </summary>
        internal string Coordinate
        {
            get
            {
                // The getter writes back to Top and Left, replacing 0 with 1.
                if (Top == 0) Top = 1;
                if (Left == 0) Left = 1;

                string tmp = Top.ToString("X3");
                return $"{tmp[1]}{tmp[2]}{tmp[0]}{Left:X3}";
            }
        }
        internal bool FirstFlag { get; set; }        
        internal ESLType TagType { get; set; }
        /// <summary>
        /// Added to the field type code, so it sets only the high byte. Colors other than Black and
        /// Red contribute 0.
        /// </summary>
        internal int ColorValue
        {
            get
            {
                int val = 0;
                switch (Color)
                {
                    case FontColor.Black:
                        val = this.InvertColor ? 0xFF00 : 0;
                        break;
                    case FontColor.Red:
                        val = this.InvertColor ? 0xAA00 : 0x5500;
                        break;
                }

                return val;
            }
        }
        internal abstract bool IsText { get; }
        internal string PData { get; set; }
        #endregion

        #region Member function
        /// <summary>
        /// Only a Bitmap held in Data is released. Other data types need no disposal here.
        /// </summary>
        public virtual void Dispose()
        {
            if (this.Data is Bitmap)
            {
                ((Bitmap)(this.Data)).Dispose();
            }
        }
        #endregion

        internal abstract void SetPData(ESLType type, Pattern pattern = Pattern.UpdateDisplay);
        /// <summary>
        /// The data to be displayed, include text, barcode, image, gif or PDF417
        /// </summary>
        public abstract object Data { get; set; }
        /// <summary>
        /// Extended data for sending barcode/pdf417 Width/Height or image type
        /// </summary>
        public object DataExt { get; set; }
    }    
}
