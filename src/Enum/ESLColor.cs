namespace telleLix.SDK.Core.Enum
{
    public enum ESLColor
    {
        /// <summary>
        /// The numeric values follow declaration order: 0, 1, 2.
        /// </summary>
        Black,//0 黑白
        BlackRed,//1 红色
        BlackYellow,//2 黄色
    }
}
