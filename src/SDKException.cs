using System;
using telleLix.SDK.Core.Enum;

namespace telleLix.SDK.Core
{
    /// <summary>
    /// Exception of SDK
    /// </summary>
    [Serializable]
    public sealed class SDKException : ApplicationException
    {
        /// <summary>
        /// Get code of result
        /// </summary>
        public Result ResultCode { get; private set; }
        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; private set; }
        /// <summary>
        /// For Constructing a new instance of the SDK.SDKException
        /// </summary>
        /// <param name="result">Instance of the enumeration Result</param>
        /// <param name="message">Represents the description</param>
        public SDKException(Result result, string message)
        {
            // The numeric value of the Result code doubles as the HResult, so callers that only
            // see System.Exception can still read which result caused the failure.
            ResultCode = result;
            this.HResult = (int)result;
            Description = message;
        }
        /// <summary>
        /// For Constructing a new instance with format message of the SDK.SDKException
        /// </summary>
        /// <param name="result">Instance of the enumeration Result</param>
        /// <param name="message">Represents the description</param>
        /// <param name="arguments">An object array containing zero or more objects to format</param>
        public SDKException(Result result, string message, params object[] arguments)
        {
            // The message is passed through string.Format, so literal braces in it must be doubled
            // or a FormatException is thrown in place of this exception.
            ResultCode = result;
            this.HResult = (int)result;
            Description = string.Format(message, arguments);
        }
    }
}
