namespace telleLix.SDK.Core.Enum
{
    public enum TagStatus
    {
        Unknow =0,
        Success =1,
        Faild =2,
        Timeout =3,
        ERRE1 = 4,
        ERRE2 =5 ,
        ERRE3 = 6,
        ERRE4 = 7,
        /// <summary>
        /// ERRE5 takes 9, so ERRE6 keeps its value 8.
        /// </summary>
        ERRE5 = 9,
        ERRE6 = 8

    }
}
