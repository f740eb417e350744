/*
 * A single process-wide instance wraps a StationServer. It turns lists of tag display data into
 * one payload string through PB.PD and hands that payload to the server's Send. It also reports
 * which stations are online and which shops are busy, read from the server's Clients and
 * AirResource dictionaries. Start passes a port to the server's Init. Send validates, prepares and
 * transmits in one call, while GetData followed by SendData splits preparing a payload from
 * transmitting it.
 */
using telleLix.SDK.Core.Data;
using telleLix.SDK.Core.Entity;
using telleLix.SDK.Core.Enum;
using telleLix.SDK.Core.Event;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace telleLix.SDK.Core
{
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class Server
    {
        /// <summary>
        /// The field is volatile so a thread taking the unlocked fast path in Instance sees a fully
        /// constructed object.
        /// </summary>
        private static volatile Server _instance;
        private static readonly object _locker = new object();
        private readonly StationServer _server;
        /// <summary>
        /// This is static and overwritten by every Start call, so it holds the last port requested,
        /// not one per instance.
        /// </summary>
        private static int PORT = 1234;

        public static Server Instance
        {
            get
            {
                if (_instance != null) return _instance;
                lock (_locker)
                {
                    // The check is repeated under the lock so two threads that both passed the
                    // first check create only one Server.
                    if (_instance == null)
                    {
                        _instance = new Server();
                    }
                }
                return _instance;
            }
        }

        private Server()
        {
            _server = new StationServer();
        }

        /// <summary>
        /// With an empty shop this returns only 2-character keys. Otherwise it returns keys
        /// starting with the shop and cuts out characters 4–5, so "1A2B0C" with shop "1A2B" yields
        /// "0C". A null shop throws at Trim.
        /// </summary>
        public List<string> GetStationOnlineList(string shop = "")
        {
            shop = shop.Trim();
            var lst = _server.Clients.Keys.ToList();
            if (shop.Length == 0) return lst.FindAll(x => x.Length == 2).ToList();
            else return lst.FindAll(x => x.StartsWith(shop)).Select(x => x.Substring(4, 2)).ToList();
        }

        /// <summary>
        /// Returns the AirResource value for the shop, or an empty string when the shop has no
        /// entry.
        /// </summary>
        public string GetStationWorkingID(string shop = "")
        {
            if (_server.AirResource.ContainsKey(shop)) return _server.AirResource[shop];
            return string.Empty;
        }

        /// <summary>
        /// Six-character client keys split into a 4-character shop and a 2-character station, so
        /// "1A2B0C" lands under "1A2B" as "0C". Any other key is grouped under the empty shop with
        /// the whole key as its station.
        /// </summary>
        public Dictionary<string, List<string>> StationOnlineDict
        {
            get
            {
                var ret = new Dictionary<string, List<string>>();
                foreach (string item in _server.Clients.Keys)
                {
                    string sho = item.Length == 6 ? item.Substring(0, 4) : string.Empty;
                    string sta = item.Length == 6 ? item.Substring(4, 2) : item;
                    if (ret.ContainsKey(sho)) ret[sho].Add(sta);
                    else ret.Add(sho, new List<string> { sta });
                }
                return ret;
            }
        }
        /// <summary>
        /// Entries with an empty value are skipped, matching IsBusy, which treats an empty value as
        /// not busy.
        /// </summary>
        public Dictionary<string, string> StationWorkingDict
        {
            get
            {
                var ret = new Dictionary<string, string>();
                foreach (string item in _server.AirResource.Keys)
                {
                    if (_server.AirResource[item].Length == 0) continue;
                    ret.Add(item, _server.AirResource[item]);
                }
                return ret;
            }
        }

        /// <summary>
        /// Handlers are attached directly to the underlying server's event, so this class stores no
        /// subscriber list of its own.
        /// </summary>
        public event EventHandler<ResultEventArgs> ResultEventHandler 
        { 
            add { _server.ResultEvent += value; } 
            remove { _server.ResultEvent -= value; } 
        }

        public event EventHandler<StationEventArgs> StationEventHandler
        {
            add { _server.StationEvent += value; }
            remove { _server.StationEvent -= value; }
        }

        public EventHandler<ResultEventArgs> EventHandler => _server.ResultEvent;

        /// <summary>
        /// Init results of zero or above count as success. Exceptions are logged and then rethrown
        /// to the caller.
        /// </summary>
        public Result Start(int port = 1234)
        {
            try
            {
                PORT = port;
                int ret = _server.Init(PORT);
                if (ret >= 0)
                {
                    LogHelper.Infor("[SDK]Start SDK successfully.");
                    return Result.OK;
                }
                else
                {
                    LogHelper.Error("[SDK]SDK SDK failed.");
                    return Result.StartFailed;
                }
            }
            catch(Exception ex)
            {
                LogHelper.Error("[Error]Start SDK error.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// The overload without a shop code passes an empty shop code. Unlike tag sends, this
        /// passes false as the last argument to the server's Send.
        /// </summary>
        public Result Feedback(string stationID) => Feedback(string.Empty, stationID);
        public Result Feedback(string shopCode, string stationID)
        {
            return _server.Send(shopCode, stationID, PB.D_F, false);
        }

        public Result Broadcast(string stationID, BroadcastOption option, bool isHighPower = true) => Broadcast(string.Empty, stationID, option, isHighPower);
        public Result Broadcast(string shopCode, string stationID, BroadcastOption option, bool isHighPower = true)
        {
            return _server.Send(shopCode, stationID, PB.B(option, isHighPower), false);
        }

        /// <summary>
        /// The single-tag overload that takes a shop code defaults ignoreBind to false, while the
        /// other overloads default it to true.
        /// </summary>
        public Result Send(string stationID, TagEntity tagEntity, bool ignoreBind = true, bool higherPower = true, bool prepare = false) => Send(string.Empty, stationID, new List<TagEntity> { tagEntity }, ignoreBind, higherPower, prepare);
        public Result Send(string stationID, List<TagEntity> tagList, bool ignoreBind = true, bool higherPower = true, bool prepare = false) => Send(string.Empty, stationID, tagList, ignoreBind, higherPower, prepare);
        public Result Send(string shopCode, string stationID, TagEntity tagEntity, bool ignoreBind = false, bool higherPower = true, bool prepare = false) => Send(shopCode, stationID, new List<TagEntity> { tagEntity }, ignoreBind, higherPower, prepare);

        /// <summary>
        /// Checks run in order and the first failure is returned. The shop code may be empty or
        /// else must be 4 hex characters, and the station ID must be 2. The list must hold 1 to 500
        /// tags, each with a 6-hex-character ID, a Token from 0 to 65535 and Times from −1 to
        /// 36000. No ID may repeat, and the highest ID may be at most 65535 above the lowest.
        /// </summary>
        public Result Send(string shopCode, string stationID, List<TagEntity> tagList, bool ignoreBind = true, bool higherPower = true, bool prepare = false)
        {
            shopCode = shopCode.Trim().ToUpper();
            stationID = stationID.Trim().ToUpper();
            // Inputs are upper-cased first, so lower-case hex such as "1a2b" is accepted.
            if (shopCode.Length > 0 && !Regex.IsMatch(shopCode, @"^[0-9A-F]{4}$")) { return Result.InvalidShopCode; }
            if (!Regex.IsMatch(stationID, @"^[0-9A-F]{2}$")) { return Result.InvalidStationID; }

            if (tagList.Count == 0) { return Result.EmptyData; }
            if (tagList.Count > 500) { return Result.InvalidCount; }

            // Sorting by the trimmed, upper-cased IDs puts equal IDs next to each other, which the
            // duplicate check below relies on. This reorders the caller's list in place, and the
            // loop below also rewrites each TagID trimmed and upper-cased.
            tagList.Sort((x, y) => x.TagID.Trim().ToUpper().CompareTo(y.TagID.Trim().ToUpper()));
            // On the first tag, pre is empty and the validated ID is not, so no false duplicate is
            // reported.
            string pre = string.Empty;
            string cur = string.Empty;
            for (int i = 0, len = tagList.Count; i < len; i++)
            {
                TagEntity tag = tagList[i];
                tag.TagID = tag.TagID.Trim().ToUpper();
                // An early return leaves the earlier tags already rewritten and the list already
                // sorted.
                if (!Regex.IsMatch(tag.TagID, @"^[0-9A-F]{6}$")) { return Result.InvalidTagID; }
                if (tag.Token < 0 || tag.Token > 65535) { return Result.InvalidServiceCode; }
                if (tag.Times < -1 || tag.Times > 36000) { return Result.InvalidFlashCount; }

                pre = cur;
                cur = tag.TagID;
                if (pre == cur)
                {
                    LogHelper.Debug(pre);
                    return Result.DuplicateTagID;
                }
            }
            // After the sort, the first and last IDs are the lowest and highest. For example,
            // "000010" and "010010" give an offset of 0x10000 = 65536, which returns
            // InvalidOffset.
            int first = Convert.ToInt32(tagList[0].TagID, 16);
            int last = Convert.ToInt32(tagList[tagList.Count - 1].TagID, 16);
            int offset = last - first;
            if (offset > 65535) { return Result.InvalidOffset; }
            // When prepare is true, data items are neither flagged nor given SetPData here, and
            // the payload is still built. Otherwise, within each tag only the first non-text item
            // gets FirstFlag true, and every item, text included, gets SetPData.
            if (!prepare)
            {
                bool isFirst = true;
                tagList.ForEach(x => {
                    // The flag is reset for each tag, so each tag gets its own first non-text
                    // item.
                    isFirst = true;
                    x.DataList.ForEach(y => {
                        if (!y.IsText)
                        {
                            if (isFirst)
                            {
                                y.FirstFlag = true;
                                isFirst = false;
                            }
                            else
                            {
                                y.FirstFlag = false;
                            }
                        }
                        y.SetPData(x.TagType, Pattern.UpdateDisplay);
                    });
                });
            }
            // The lowest tag ID and the span to the highest are passed along with the whole sorted
            // list. A payload over 300300 characters returns OutOfMemory without being sent.
            string data1 = PB.PD(stationID, 0, tagList[0].TagID, offset, ignoreBind, higherPower, tagList);
            if (data1.Length > 300300) return Result.OutOfMemory;
            return _server.Send(shopCode, stationID, data1, true);
        }

        /// <summary>
        /// The validation is the same as in Send, but preparation always runs and ignoreBind and
        /// higherPower are fixed to true. On success the payload is returned for a later SendData.
        /// Every failure returns an empty string.
        /// </summary>
        public (Result, string) GetData(string shopCode, string stationID, List<TagEntity> tagList)
        {
            shopCode = shopCode.Trim().ToUpper();
            stationID = stationID.Trim().ToUpper();
            if (shopCode.Length > 0 && !Regex.IsMatch(shopCode, @"^[0-9A-F]{4}$")) { return (Result.InvalidShopCode, ""); }
            if (!Regex.IsMatch(stationID, @"^[0-9A-F]{2}$")) { return (Result.InvalidStationID, ""); }

            if (tagList.Count == 0) { return (Result.EmptyData, ""); }
            if (tagList.Count > 500) { return (Result.InvalidCount, ""); }

            tagList.Sort((x, y) => x.TagID.Trim().ToUpper().CompareTo(y.TagID.Trim().ToUpper()));
            string pre = string.Empty;
            string cur = string.Empty;
            for (int i = 0, len = tagList.Count; i < len; i++)
            {
                TagEntity tag = tagList[i];
                tag.TagID = tag.TagID.Trim().ToUpper();
                if (!Regex.IsMatch(tag.TagID, @"^[0-9A-F]{6}$")) { return (Result.InvalidTagID, ""); }
                if (tag.Token < 0 || tag.Token > 65535) { return (Result.InvalidServiceCode, ""); }
                if (tag.Times < -1 || tag.Times > 36000) { return (Result.InvalidFlashCount, ""); }

                pre = cur;
                cur = tag.TagID;
                if (pre == cur)
                {
                    LogHelper.Debug(pre);
                    return (Result.DuplicateTagID, "");
                }
            }
            int first = Convert.ToInt32(tagList[0].TagID, 16);
            int last = Convert.ToInt32(tagList[tagList.Count - 1].TagID, 16);
            int offset = last - first;
            if (offset > 65535) { return (Result.InvalidOffset, ""); }

            bool isFirst = true;
            tagList.ForEach(x => {
                isFirst = true;
                x.DataList.ForEach(y => {
                    if (!y.IsText)
                    {
                        if (isFirst)
                        {
                            y.FirstFlag = true;
                            isFirst = false;
                        }
                        else
                        {
                            y.FirstFlag = false;
                        }
                    }
                    y.SetPData(x.TagType, Pattern.UpdateDisplay);
                });
            });

            string data1 = PB.PD(stationID, 0, tagList[0].TagID, offset, true, true, tagList);
            if (data1.Length > 300300) return (Result.OutOfMemory, "");
            return (Result.OK, data1);
        }

        /// <summary>
        /// The payload, shop code and station ID are forwarded unchanged, with no trimming,
        /// upper-casing or validation, unlike in Send.
        /// </summary>
        public Result SendData(string shopCode, string stationID, string data)
        {
            return _server.Send(shopCode, stationID, data, true);
        }

        public bool IsBusy(string shopCode = "")
        {
            if (!_server.AirResource.ContainsKey(shopCode)) return false;
            return _server.AirResource[shopCode].Length > 0;
        }

        /// <summary>
        /// A null part is treated as empty before the key is built. An unknown key throws
        /// SDKException with InvalidStationID instead of returning false.
        /// </summary>
        public bool IsOnline(string shopCode, string stationID)
        {
            string key = (shopCode ?? string.Empty) + (stationID ?? string.Empty);
            if (!_server.Clients.ContainsKey(key)) throw new SDKException(Result.InvalidStationID, key);
            return _server.Clients.ContainsKey(key) ? _server.Clients[key].Status == StationStatus.Online : false;
        }

        /// <summary>
        /// This sorts the caller's list in place by DataLength, ascending, then takes items from
        /// the smallest. It adds items while the running sum of Data.Length is under 280000, up to
        /// 451 of them (indices 0 to 450). The last item added can push the sum past the limit:
        /// with lengths of 100000, three are taken, for a total of 300000.
        /// </summary>
        public static List<TagEntity> TryMaxGroup(List<TagEntity> lst)
        {
            lst.Sort((x, y) =>
            {
                return x.DataLength.CompareTo(y.DataLength);
            });
            var ret = new List<TagEntity>();
            int len1 = 0;
            int off = 0;
            int len = lst.Count;
            while (len1 < 280000 && off < len && off <= 450)
            {
                len1 += lst[off].Data.Length;
                ret.Add(lst[off]);
                off++;
            };
            return ret;
        }

        /// <summary>
        /// Returns true when the two hex IDs lie more than 65535 apart, in either order. For
        /// example, "000000" and "010000" are 65536 apart, which is the span Send rejects.
        /// </summary>
        public static bool Offset(string first, string last) => Math.Abs(int.Parse(last, System.Globalization.NumberStyles.HexNumber) - int.Parse(first, System.Globalization.NumberStyles.HexNumber)) > 65535;
    }
}
