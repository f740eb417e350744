/*
 * Describes a station's connection state for StationEvent subscribers; StationServer raises it
 * with online set to true after a registration or a forced add.
 */
using System;
using System.Net;
using telleLix.SDK.Core.Enum;

namespace telleLix.SDK.Core.Event
{
    public sealed class StationEventArgs : EventArgs
    {
        public StationType StationType { get; set; } = StationType.Data;

        /// <summary>
        /// Mac defaults to empty, as for registrations without a MAC field; after construction only
        /// Port and StationType remain publicly settable.
        /// </summary>
        public StationEventArgs(string shop, string id, IPAddress ip, int port, bool online, StationType stationType = StationType.Data, string mac = "")
        {
            ShopCode = shop;
            StationID = id;
            IP = ip;
            Port = port;
            Online = online;
            StationType = stationType;
            Mac = mac;
        }

        public string ShopCode { get; private set; }

        public string StationID { get; private set; }

        public IPAddress IP { get; private set; }

        public int Port { get; set; }

        public string Mac { get; private set; }

        public bool Online { get; private set; }
    }
}
