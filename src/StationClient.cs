using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using telleLix.SDK.Core.Data;
using telleLix.SDK.Core.Enum;
using telleLix.SDK.Core.Event;

namespace telleLix.SDK.Core
{
    /// <summary>
    /// One connected base station. After Active it receives the station's messages, turns each
    /// into a ResultEventArgs and raises it, and it writes the frames that StationServer sends.
    /// </summary>
    internal sealed class StationClient
    {
        /// <summary>
        /// StationServer receives up to its BUFFER_SIZE (8096) bytes into Buffer.
        /// </summary>
        private const int BUFFER_SIZE = 8096;

        /// <summary>
        /// Set once by Close, so a late receive callback cannot close twice.
        /// </summary>
        private int _closed = 0;

        internal StationClient(Socket socket)
        {
            Socket = socket;
            IPEndPoint endPoint = (IPEndPoint)socket.RemoteEndPoint;
            IP = endPoint.Address;
            Port = endPoint.Port;
        }

        internal Socket Socket { get; }

        internal IPAddress IP { get; }

        internal int Port { get; }

        internal Guid PID { get; } = Guid.NewGuid();

        internal byte[] Buffer { get; } = new byte[BUFFER_SIZE];

        /// <summary>
        /// The registration message, filled by StationServer.ConnectCallback.
        /// </summary>
        internal StringBuilder RecvData { get; } = new StringBuilder();

        internal StationStatus Status { get; private set; } = StationStatus.Offline;

        internal string Shop { get; private set; } = string.Empty;

        internal string ID { get; private set; } = string.Empty;

        internal StationType Type { get; private set; } = StationType.Data;

        internal string MAC { get; private set; } = string.Empty;

        internal string ShopInfor => $"Shop:{Shop}, ID:{ID}, Type:{Type}, MAC:{MAC}, IP:{IP}, Port:{Port}, PID:{PID}";

        internal event EventHandler<ResultEventArgs> ResultEventHandler;

        internal event EventHandler<StationEventArgs> StationEventHandler;

        /// <summary>
        /// Frees the shop's send slot: shop, station ID.
        /// </summary>
        internal event Action<string, string> AirResourceHandler;

        internal event Action<StationClient> AddStationHandler;

        /// <summary>
        /// Removes the station from the online list: shop, station ID, PID.
        /// </summary>
        internal event Action<string, string, Guid> RemoveStationHandler;

        /// <summary>
        /// Takes the registration's values, goes online and starts receiving.
        /// </summary>
        internal void Active(string shop, string id, StationType type, string mac)
        {
            Shop = shop;
            ID = id;
            Type = type;
            MAC = mac;
            Status = StationStatus.Online;
            BeginReceive();
        }

        private void BeginReceive()
        {
            try
            {
                Socket.BeginReceive(Buffer, 0, BUFFER_SIZE, 0, new AsyncCallback(ReceiveCallback), this);
            }
            catch (Exception ex)
            {
                LogHelper.Error($"[SDK]RECV_ERROR {ShopInfor}", ex);
                Close("Receive error");
            }
        }

        private void ReceiveCallback(IAsyncResult result)
        {
            int bytesRead;
            try
            {
                bytesRead = Socket.EndReceive(result);
            }
            catch (Exception ex)
            {
                if (_closed == 0) LogHelper.Error($"[SDK]RECV_ERROR {ShopInfor}", ex);
                Close("Receive error");
                return;
            }

            if (bytesRead <= 0)
            {
                Close("Disconnected");
                return;
            }

            try
            {
                byte[] bytes = new byte[bytesRead];
                Array.Copy(Buffer, bytes, bytesRead);
                string data = PB.H(bytes);
                LogHelper.Debug($"[SDK]RECV {Shop}-{ID}:{data}");

                ResultEventArgs args = ResultProcess.REA(ID, Shop, data);
                if (args.ResultType == ResultType.Heartbeat)
                {
                    OnSend(PB.D_R, false);
                    AddStationHandler?.Invoke(this);
                }
                else if (args.ResultType == ResultType.SendData)
                {
                    // The send that was out has its answer, so the shop's slot is free again.
                    Status = StationStatus.Online;
                    AirResourceHandler?.Invoke(Shop, ID);
                }

                ResultEventHandler?.Invoke(this, args);
            }
            catch (Exception ex)
            {
                LogHelper.Error($"[SDK]RESULT_ERROR {ShopInfor}", ex);
            }

            if (_closed == 0) BeginReceive();
        }

        /// <summary>
        /// Writes data to the station. With airResource the station is Working until its result
        /// comes.
        /// </summary>
        internal Result OnSend(string data, bool airResource)
        {
            try
            {
                if (airResource) Status = StationStatus.Working;
                Socket.Send(Encoding.ASCII.GetBytes(data));
                LogHelper.Debug($"[SDK]SEND {Shop}-{ID}: {data.Length} chars");
                return Result.OK;
            }
            catch (Exception ex)
            {
                LogHelper.Error($"[SDK]SEND_ERROR {ShopInfor}", ex);
                Close("Send error");
                return Result.Fail;
            }
        }

        /// <summary>
        /// Closes the connection once: takes the station off the list, frees its send slot and
        /// raises the offline event on a separate task.
        /// </summary>
        internal void Close(string reason)
        {
            if (Interlocked.Exchange(ref _closed, 1) == 1) return;

            LogHelper.Warn($"[SDK]CLOSE {reason} {ShopInfor}");
            Status = StationStatus.Offline;
            try
            {
                Socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
                // The peer may have gone already.
            }
            Socket.Close();

            RemoveStationHandler?.Invoke(Shop, ID, PID);
            AirResourceHandler?.Invoke(Shop, ID);

            EventHandler<StationEventArgs> handler = StationEventHandler;
            if (handler != null)
            {
                Task.Factory.StartNew(() =>
                {
                    handler(this, new StationEventArgs(Shop, ID, IP, Port, false, Type, MAC));
                });
            }
        }
    }
}
