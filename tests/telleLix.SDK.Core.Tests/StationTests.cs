using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using telleLix.SDK.Core.Entity;
using telleLix.SDK.Core.Enum;
using telleLix.SDK.Core.Event;
using Xunit;

namespace telleLix.SDK.Core.Tests
{
    /// <summary>
    /// Starts the one Server of the process: first on a port that is taken, then on a free one,
    /// then again.
    /// </summary>
    public sealed class ServerFixture
    {
        public int Port { get; }

        public Result[] StartResults { get; }

        public ServerFixture()
        {
            var taken = new TcpListener(IPAddress.Any, 0);
            taken.Start();
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            StartResults = new[] { Server.Instance.Start(((IPEndPoint)taken.LocalEndpoint).Port), Server.Instance.Start(Port), Server.Instance.Start(Port) };
            taken.Stop();
        }
    }

    [CollectionDefinition("Server")]
    public sealed class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>
    /// Records the Server's events from its creation on; they reach a station that registers
    /// after it.
    /// </summary>
    internal sealed class Events : IDisposable
    {
        private readonly BlockingCollection<EventArgs> _events = new BlockingCollection<EventArgs>();

        public Events()
        {
            Server.Instance.StationEventHandler += OnStation;
            Server.Instance.ResultEventHandler += OnResult;
        }

        private void OnStation(object sender, StationEventArgs e) => _events.Add(e);

        private void OnResult(object sender, ResultEventArgs e) => _events.Add(e);

        public T Next<T>(Func<T, bool> match) where T : EventArgs
        {
            while (_events.TryTake(out EventArgs e, TimeSpan.FromSeconds(5)))
            {
                if (e is T t && match(t)) return t;
            }
            throw new TimeoutException(typeof(T).Name);
        }

        public void Dispose()
        {
            Server.Instance.StationEventHandler -= OnStation;
            Server.Instance.ResultEventHandler -= OnResult;
        }
    }

    /// <summary>
    /// The test's own base station on loopback.
    /// </summary>
    internal sealed class Station : IDisposable
    {
        private readonly TcpClient _client;

        public Station(int port, string registration)
        {
            _client = new TcpClient("127.0.0.1", port);
            _client.ReceiveTimeout = 5000;
            Write(Encoding.ASCII.GetBytes(registration));
        }

        public void Write(byte[] data) => _client.GetStream().Write(data);

        /// <summary>
        /// An '@' frame by its length, else what one read brings; null when the SDK closed.
        /// </summary>
        public string Read()
        {
            var buffer = new byte[8096];
            int read = _client.GetStream().Read(buffer, 0, buffer.Length);
            if (read == 0) return null;
            string text = Encoding.ASCII.GetString(buffer, 0, read);
            while (text[0] == '@' && (text.Length < 7 || text.Length < 7 + Convert.ToInt32(text.Substring(1, 6), 16)))
            {
                read = _client.GetStream().Read(buffer, 0, buffer.Length);
                text += Encoding.ASCII.GetString(buffer, 0, read);
            }
            return text;
        }

        public void Dispose() => _client.Dispose();
    }

    [Collection("Server")]
    public class StationTests
    {
        private readonly ServerFixture _fixture;

        public StationTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Station 01 of the shop, once its online event came.
        /// </summary>
        private Station Online(Events events, string shop)
        {
            var station = new Station(_fixture.Port, "01,1,2," + shop);
            events.Next<StationEventArgs>(x => x.ShopCode == shop);
            return station;
        }

        private static List<TagEntity> Tags() => new List<TagEntity>
        {
            new TagEntity { TagID = "05000002", Token = 0x1234, DataList = { new TextEntity("16") { Data = "B" } } },
            new TagEntity { TagID = "05000001", Token = 7, G = true, DataList = { new PriceEntity("p32_16px") { Data = "1.99" } } },
        };

        [Fact]
        public void StartListensOnceAndFailsOnATakenPort()
        {
            Assert.Equal(new[] { Result.StartFailed, Result.OK, Result.OK }, _fixture.StartResults);
        }

        [Fact]
        public void StationComesAndGoes()
        {
            using var events = new Events();
            var station = new Station(_fixture.Port, "01,1,2,0001");

            var online = events.Next<StationEventArgs>(x => x.ShopCode == "0001");
            Assert.True(online.Online);
            Assert.Equal(("01", StationType.Data, IPAddress.Loopback), (online.StationID, online.StationType, online.IP));
            Assert.Contains("01", Server.Instance.GetStationOnlineList("0001"));
            Assert.Contains("01", Server.Instance.StationOnlineDict["0001"]);
            Assert.True(Server.Instance.IsOnline("0001", "01"));

            station.Dispose();

            Assert.False(events.Next<StationEventArgs>(x => x.ShopCode == "0001").Online);
            Assert.DoesNotContain("01", Server.Instance.GetStationOnlineList("0001"));
            Assert.Throws<SDKException>(() => Server.Instance.IsOnline("0001", "01"));
        }

        [Fact]
        public void RegistrationThatDoesNotMatchIsClosed()
        {
            using var station = new Station(_fixture.Port, "hello");

            Assert.Null(station.Read());
        }

        [Fact]
        public void SecondRegistrationReplacesTheFirst()
        {
            using var events = new Events();
            using var first = new Station(_fixture.Port, "03,1,2,0002");
            events.Next<StationEventArgs>(x => x.ShopCode == "0002" && x.Online);
            using var second = new Station(_fixture.Port, "03,1,5,000299,AABBCCDDEEFF");

            Assert.Equal("AABBCCDDEEFF", events.Next<StationEventArgs>(x => x.ShopCode == "0002" && x.Online).Mac);
            Assert.Null(first.Read());
            Assert.Equal(new List<string> { "03" }, Server.Instance.GetStationOnlineList("0002"));
            Assert.Equal(Result.OK, Server.Instance.Feedback("0002", "03"));
            Assert.Equal("?00000E009E7609FC0100", second.Read());
        }

        [Fact]
        public void SendPutsTheFrameOnTheStationAndHoldsTheSlot()
        {
            using var events = new Events();
            using var station = Online(events, "0003");

            Assert.Equal(Result.OK, Server.Instance.Send("0003", "01", Tags()));

            Assert.Equal(Server.Instance.GetData("0003", "01", Tags()).Item2, station.Read());
            Assert.True(Server.Instance.IsBusy("0003"));
            Assert.Equal("01", Server.Instance.GetStationWorkingID("0003"));
            Assert.Equal("01", Server.Instance.StationWorkingDict["0003"]);
            Assert.Equal(Result.ServerBusy, Server.Instance.Send("0003", "01", Tags()));
        }

        [Fact]
        public void UnknownAndMonitorStationsAreRefusedSending()
        {
            using var events = new Events();
            using var monitor = new Station(_fixture.Port, "02,1,4");
            Assert.Equal(StationType.Monitor, events.Next<StationEventArgs>(x => x.StationID == "02" && x.ShopCode == "").StationType);

            Assert.Contains("02", Server.Instance.GetStationOnlineList());
            Assert.Equal(Result.AccessDenied, Server.Instance.Send("", "02", Tags()));
            Assert.Equal(Result.UnregisteredStation, Server.Instance.Send("0009", "0F", Tags()));
            monitor.Write(Encoding.ASCII.GetBytes("&monitor"));
            Assert.Equal(ResultType.Monitor, events.Next<ResultEventArgs>(x => x.StationID == "02").ResultType);
        }

        [Fact]
        public void StationAnswerReachesResultEventAndFreesTheSlot()
        {
            using var events = new Events();
            using var station = Online(events, "0004");
            Assert.Equal(Result.OK, Server.Instance.SendData("0004", "01", Server.Instance.GetData("0004", "01", Tags()).Item2));
            station.Read();

            // token, tag ID, signal, status, power, temperature: success at 3.0 V and -10 degrees;
            // failed, with signal 0; error E5 with power out of range.
            station.Write(new byte[] { 0x23, 0, 3, 0, 0,
                0x12, 0x34, 0x00, 0x00, 0x02, 0xC8, 0x54, 0x1E, 0xF6,
                0x00, 0x07, 0x00, 0x00, 0x01, 0xC8, 0x4E, 0x1A, 0x17,
                0x00, 0x08, 0x00, 0x00, 0x03, 0xC8, 0xE5, 0x0A, 0x17 });

            var args = events.Next<ResultEventArgs>(x => x.ShopCode == "0004");
            Assert.Equal((ResultType.SendData, "01"), (args.ResultType, args.StationID));
            var r = args.ResultList;
            Assert.Equal(("000002", 0x1234, TagStatus.Success, -54, 3.0M, Power.Full, -10), (r[0].TagID, r[0].Token, r[0].TagStatus, r[0].Signal, r[0].PowerValue, r[0].PowerLevel, r[0].Temperature));
            Assert.Equal(("000001", 7, TagStatus.Faild, 0, 2.6M, Power.High, 23), (r[1].TagID, r[1].Token, r[1].TagStatus, r[1].Signal, r[1].PowerValue, r[1].PowerLevel, r[1].Temperature));
            Assert.Equal((TagStatus.ERRE5, 3.5M), (r[2].TagStatus, r[2].PowerValue));
            Assert.NotEqual(TagStatus.ERRE4, r[2].TagStatus);
            Assert.False(Server.Instance.IsBusy("0004"));

            // Two segments of one record each, 22 characters with their prefix: both count.
            station.Write(Encoding.ASCII.GetBytes("@0012000A000003C8541E17@0012000B000004C8541E17"));
            Assert.Equal(new[] { "000003", "000004" }, events.Next<ResultEventArgs>(x => x.ShopCode == "0004").ResultList.Select(x => x.TagID));
        }

        [Fact]
        public void BroadcastSendsTheBFrameOrTheFeedbackFrame()
        {
            using var events = new Events();
            using var station = Online(events, "0005");

            Assert.Equal(Result.OK, Server.Instance.Broadcast("0005", "01", BroadcastOption.Clean, false));
            Assert.Equal("@00004B0900000000010" + "1HT*04EA55A5" + "A2" + "HT#0D0006694433C8061E006402A3A4HT!06000669000630", station.Read());
            Assert.Equal(Result.OK, Server.Instance.Broadcast("0005", "01", BroadcastOption.Feedback));
            Assert.Equal("?00000E009E7609FC0100", station.Read());
            Assert.False(Server.Instance.IsBusy("0005"));
        }

        [Fact]
        public void FeedbackIsAnsweredByAHeartbeat()
        {
            using var events = new Events();
            using var station = Online(events, "0006");

            Assert.Equal(Result.OK, Server.Instance.Feedback("0006", "01"));
            Assert.Equal("?00000E009E7609FC0100", station.Read());
            station.Write(Encoding.ASCII.GetBytes("?"));

            var heartbeat = events.Next<ResultEventArgs>(x => x.ShopCode == "0006");
            Assert.Equal(ResultType.Heartbeat, heartbeat.ResultType);
            Assert.Empty(heartbeat.ResultList);
            Assert.StartsWith("ok \"", station.Read());
        }
    }
}
