namespace telleLix.SDK.Core.Enum
{
    public enum BarcodeType
    {
        /// <summary>
        /// The digit counts in these comments are the input lengths each symbology accepts.
        /// </summary>
        EAN8, //UPC-E转EAN-8码，不带扩展码 need 7,or 8digits
        EAN13, //UPC-A转EAN-13 码，不带扩展码 need 12,13digits
        Code128,        //Code128码，不带扩展码 8-48digits
        Code39, //Code39码，不带扩展码 1-24digit
        EAN8D,//UPC-E转EAN-8码，带扩展码 need 7,or 8digits
        EAN13D, //UPC-A转EAN-13 码，带扩展码 need 12,13digits
        Code128D,        //Code128码，带扩展码 8-48digits 
        Code39D, //Code39码，带扩展码 1-24digit
        /// <summary>
        /// Ext types carry only the add-on of 2 or 5 digits.
        /// </summary>
        EAN8Ext,//UPC-E转EAN-8码，不带扩展码 need 5 or 2 digits
        EAN13Ext, //UPC-A转EAN-13 码，不带扩展码 need 5 or 2 digits
        Code128Ext,        //Code128码，不带扩展码 need 5 or 2 digits
        Code39Ext, //Code39码，不带扩展码   need 5 or 2 digits
    }
}
