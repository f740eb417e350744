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
        /// ERRE5 has the same value 7 as ERRE4, so a raw 7 cannot tell them apart.
        /// </summary>
        ERRE5 = 7,
        ERRE6 = 8

    }
}
