/*
 * Carries the outcome of a station operation to ResultEvent subscribers: station ID, shop code,
 * per-item results and a result type, all set by the constructor and left writable.
 */
using System;
using System.Collections.Generic;
using telleLix.SDK.Core.Entity;
using telleLix.SDK.Core.Enum;

namespace telleLix.SDK.Core.Event
{
    [Serializable]
    public sealed class ResultEventArgs : EventArgs
    {
        public ResultEventArgs(string id, string shop, IList<ResultEntity> result, ResultType type)
        {
            StationID = id;
            ShopCode = shop;
            ResultList = result;
            ResultType = type;
        }

        public string StationID { get; set; }

        public string ShopCode { get; set; }

        public IList<ResultEntity> ResultList { get; set; }

        public ResultType ResultType { get; set; }
    }
}
