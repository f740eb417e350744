/*
 * Runs the TCP listener that stations connect to and keeps the registry of connected stations.
 * Init binds the port and starts a loop that posts one accept at a time. Each accepted socket gets
 * a single receive, whose text must match REG_EXP; the station is then activated, stored in
 * Clients under shop plus ID, and announced through StationEvent. Send looks up a registered data
 * station and can claim its shop's air slot in AirResource, which stays taken until
 * ReleaseAirResourceHandler is called with the same shop and ID.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using telleLix.SDK.Core.Event;
using telleLix.SDK.Core.Enum;
using System.Diagnostics;

namespace telleLix.SDK.Core
{
    internal sealed class StationServer
    {
        /// <summary>
        /// Guards Clients and AirResource. Registration, forced adds, removal, slot release and Send
        /// all take it.
        /// </summary>
        private static object _locker = new object();

        /// <summary>
        /// Static, so it is shared by every instance; it is set only after the accept loop has
        /// started, and while it is true Init returns 1.
        /// </summary>
        private static bool _running = false;

        /// <summary>
        /// Keyed by the shop code followed by the two-character ID; monitor stations register with
        /// an empty shop, so their key is the ID alone.
        /// </summary>
        internal Dictionary<string, StationClient> Clients = new Dictionary<string, StationClient>();

        /// <summary>
        /// One entry per shop: an empty string means the shop's air slot is free, otherwise it
        /// holds the ID of the station that claimed it in Send.
        /// </summary>
        internal Dictionary<string, string> AirResource = new Dictionary<string, string>();

        /// <summary>
        /// Holds the accept loop until AcceptCallback has run, so only one BeginAccept is pending
        /// at any time.
        /// </summary>
        private static readonly ManualResetEvent ResetEvent = new ManualResetEvent(false);

        internal EventHandler<StationEventArgs> StationEvent { get; set; }

        internal EventHandler<ResultEventArgs> ResultEvent { get; set; }

        private Socket _listener;

        private IPEndPoint _serverEndPoint;

        /// <summary>
        /// Registration format: two hex digits for the ID, then a 0/1 flag, then a type digit from
        /// 0 to 5, at the start. An optional 4–8 digit shop field and an optional 12-digit field may
        /// follow.
        /// </summary>
        private static Regex REG_EXP = new Regex(@"^[0-9A-F]{2},[01]{1},[012345]{1}(,[0-9]{4,8})?(,[0-9]{12})?");

        /// <summary>
        /// Length passed to BeginReceive for the client's buffer; registration is decided on the
        /// text of that first receive alone.
        /// </summary>
        private static int BUFFER_SIZE = 8096;

        /// <summary>
        /// Binds sever and starts listener
        /// </summary>
        /// <param name="port">Port number of sever</param>
        /// <returns>0-Success, 1-Already running, -1-Error</returns>
        internal int Init(int port)
        {
            try
            {
                if (_running)
                {
                    return 1;
                }

                _serverEndPoint = new IPEndPoint(IPAddress.Any, port);
                _listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                _listener.Bind(_serverEndPoint);
                _listener.Listen(1024);

                // The loop never ends; an exception from BeginAccept is logged and the next pass
                // tries again.
                Task.Factory.StartNew(() =>
                {
                    while (true)
                    {
                        try
                        {
                            ResetEvent.Reset();
                            _listener.BeginAccept(new AsyncCallback(AcceptCallback), _listener);
                            ResetEvent.WaitOne();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error("[SDK]ACPT_ERROR.", ex);
                        }
                    }
                });

                _running = true;

                return 0;
            }
            catch (Exception ex)
            {
                LogHelper.Error($"[SDK]INIT_ERROR.", ex);
                return -1;
            }
        }

        private void AcceptCallback(IAsyncResult result)
        {
            Socket handler = null;
            try
            {
                Socket listener = (Socket)result.AsyncState;
                handler = listener.EndAccept(result);

                var client = new StationClient(handler);
                // Only this one receive is posted here, and ConnectCallback judges the
                // registration on what it delivers.
                handler.BeginReceive(client.Buffer, 0, BUFFER_SIZE, 0, new AsyncCallback(ConnectCallback), client);
            }
            catch (Exception ex)
            {
                // A socket that was accepted but cannot receive is closed here.
                handler?.Close();
                LogHelper.Error("[SDK]Accept Error", ex);
            }
            finally
            {
                // Set even on failure, otherwise the accept loop would wait forever and no further
                // station could connect.
                ResetEvent.Set();
            }
        }

        // Add new connected station to Clients collection
        private void ConnectCallback(IAsyncResult result)
        {
            lock (_locker)
            {
                try
                {
                    var client = (StationClient)result.AsyncState;
                    Socket socket = client.Socket;
                    int bytesRead = socket.EndReceive(result);

                    string data = string.Empty;
                    // A receive of 0 bytes, as on a closed connection, leaves data empty, which
                    // fails the pattern and closes the client.
                    if (bytesRead > 0)
                    {
                        client.RecvData.Append(Encoding.ASCII.GetString(client.Buffer, 0, bytesRead));
                        data = client.RecvData.ToString().TrimEnd('\0').Trim();
                        LogHelper.Debug("[SDK]REG_DATA:" + data);
                    }

                    // The pattern is anchored only at the start, so text after the recognised
                    // fields is still accepted.
                    if (!REG_EXP.IsMatch(data.Trim()))
                    {
                        LogHelper.Error($"[SDK]INVALID_REG:{client.IP}:{client.Port} Data:{data}");
                        client.Close("Register error");
                        return;
                    }

                    string id = data.Substring(0, 2);
                    // Fixed offsets follow the pattern: characters 0–1 are the ID, 3 is the flag
                    // and 5 the type. For "0A,1,2,1234" the type is '2' and the length 11 exceeds
                    // 10, so shop is "1234" and the key is "12340A". Only four shop digits are
                    // kept even when the field is longer.
                    char stationType = data[5];
                    string shop = "";
                    string mac = "";
                    // Types 0 and 3, and a type 2 registration without a shop field, stay data
                    // stations with an empty shop.
                    StationType type = StationType.Data;

                    if (stationType == '2' && data.Length > 10)
                    {
                        shop = data.Substring(7, 4);
                    }
                    else if (stationType == '4' || stationType == '1')
                    {
                        type = StationType.Monitor;
                    }
                    // A type 5 registration without a shop field is stored with an empty shop too. Its
                    // MAC is the 12 characters after the shop field, however long that is.
                    else if (stationType == '5' && data.Length > 10)
                    {
                        shop = data.Substring(7, 4);
                        // For "0A,0,5,1234,123456789012", the comma after the shop is at index 11,
                        // so the MAC is read from index 12; the length of 24 is just enough.
                        int macStart = data.IndexOf(',', 7) + 1;
                        if (macStart > 0 && data.Length >= macStart + 12) mac = data.Substring(macStart, 12);
                    }

                    string key = shop + id;
                    // A second registration under the same key closes the existing connection
                    // before the new client is added.
                    if (Clients.ContainsKey(key))
                    {
                        LogHelper.Warn($"[SDK]DUP_REG Shop:{shop}, ID:{id}, IP:{client.IP}, Port:{client.Port}");
                        Clients[key].Close("DUP_REG");
                    }

                    // The client reaches back into this server only through these handlers:
                    // results, station events, air-slot release, and forced addition or removal of
                    // its registry entry.
                    client.ResultEventHandler += ResultEvent;
                    client.StationEventHandler += StationEvent;
                    client.AirResourceHandler += ReleaseAirResourceHandler;
                    client.AddStationHandler += AddStationHandler;
                    client.RemoveStationHandler += RemoveStationHandler;

                    client.Active(shop, id, type, mac);

                    Clients.Add(key, client);
                    // Every registered shop gets a free air slot; without one, Send answers
                    // AccessDenied.
                    if (!AirResource.ContainsKey(shop)) AirResource.Add(shop, string.Empty);

                    // Raising the event on a task lets this callback release _locker without
                    // waiting for the subscribers.
                    Task.Factory.StartNew(() =>
                    {
                        StationEvent?.Invoke(this, new StationEventArgs(shop, id, client.IP, client.Port, true, type, mac));
                    });

                    LogHelper.Infor($"[SDK]AP_REG {client.ShopInfor}");
                }
                catch (Exception ex)
                {
                    LogHelper.Error("[SDK]CONNECT_CALLBACK ERROR", ex);
                }
            }
        }

        /// <summary>
        /// Clears the shop's slot only when the caller's ID is the one holding it, so a release
        /// from another station leaves the current claim in place. An unknown shop gets a free
        /// entry.
        /// </summary>
        private void ReleaseAirResourceHandler(string shop, string id)
        {
            lock (_locker)
            {
                if (!AirResource.ContainsKey(shop)) AirResource.Add(shop, string.Empty);
                else
                {
                    if (AirResource[shop] != id) return;                    
                }

                AirResource[shop] = string.Empty;
                LogHelper.Debug($"[SDK]Remove air resource {shop}-{id}");
            }
        }

        /// <summary>
        /// Removes whichever client is stored under shop plus ID; pid appears only in the log line.
        /// </summary>
        private void RemoveStationHandler(string shop, string id, Guid pid)
        {
            lock (_locker)
            {
                string k = shop + id;
                if (Clients.ContainsKey(k))
                {
                    Clients.Remove(k);
                    LogHelper.Warn($"[SDK]Remove station: {shop}-{id}({pid})");
                }
            }
        }

        /// <summary>
        /// Re-inserts a client under its own Shop and ID only when that key is free, then announces
        /// it like a new registration.
        /// </summary>
        private void AddStationHandler(StationClient client)
        {
            lock (_locker)
            {
                string key = client.Shop + client.ID;
                if(!Clients.ContainsKey(key))
                {
                    Clients.Add(key, client);
                    // Raised on a separate task, as in ConnectCallback, so subscribers do not run
                    // while _locker is held.
                    Task.Factory.StartNew(() => StationEvent?.Invoke(this, new StationEventArgs(client.Shop, client.ID, client.IP, client.Port, true, client.Type, client.MAC)));
                    LogHelper.Warn($"[SDK]Force add station: {client.Shop}-{client.ID}({client.PID})");
                }
            }
        }

        /// <summary>
        /// Sends reqest to a station
        /// </summary>
        /// <param name="shop">Store code of station</param>
        /// <param name="id">ID of station</param>
        /// <param name="data">Data to be sent</param>
        /// <returns>Result of sending</returns>
        internal Result Send(string shop, string id, string data, bool airResource = true)
        {
            try
            {
                lock (_locker)
                {
                    // Checks run in a fixed order, and the first one that fails decides the
                    // result: unknown key, shop without an air entry, busy slot (only when
                    // airResource is true), non-data station, then a station already Working.
                    // While shop "1234" holds "0A", Send("1234", "0B", data) returns ServerBusy,
                    // but with airResource false it goes on without touching the slot.
                    if (!Clients.ContainsKey(shop + id)) return Result.UnregisteredStation;

                    if (!AirResource.ContainsKey(shop)) return Result.AccessDenied;
                    if (airResource && AirResource[shop].Length > 0) return Result.ServerBusy;

                    StationClient client = Clients[shop + id];
                    if (client == null) return Result.UnregisteredStation;

                    if (client.Type != StationType.Data) return Result.AccessDenied;
                    if (client.Status == StationStatus.Working) return Result.StationBusy;

                    // The slot is claimed before OnSend and stays set whatever OnSend returns;
                    // only ReleaseAirResourceHandler with this shop and ID frees it.
                    if (airResource) AirResource[shop] = id;

                    return client.OnSend(data, airResource);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by OnSend, is logged and reported as Fail.
                LogHelper.Error($"[SDK]Station {id}, Send error.", ex);
                return Result.Fail;
            }
        }
    }
}
