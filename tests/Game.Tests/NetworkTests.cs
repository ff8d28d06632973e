// Jobs 2, 3 and 22, and the protocol rules they rest on: TankMaster, TCPConnect's framing,
// Encrypt and ConversionRules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using UnityThreading;
using Xunit;

public class NetworkTests : GameTest
{
    // TCPConnect cannot outlive its socket (see ReceiveCallback), so the servers and the
    // connections the game makes stay open until the test run ends.
    private static readonly List<object> Kept = new List<object>();
    private static readonly MultiplayerServer Multiplayer = Keep(new MultiplayerServer(0));

    private static T Keep<T>(T o)
    {
        Kept.Add(o);
        return o;
    }

    // The start against the config server of the servers' stand-in, naming the given multiplayer
    // port, once the config check has enabled online play.
    private static void StartOnline(int multiplayerPort)
    {
        ConfigServer config = Keep(new ConfigServer(0, Path.Combine(AppContext.BaseDirectory, "WTRServerConfigs.json"), multiplayerPort));
        config.Start();
        Verify.ConfigsUrl = "http://127.0.0.1:" + config.Port + "/WTRServerConfigs";
        Start();
        Assert.True(Until(PlayOnline));
    }

    // The protocol's layout: byte arrays as they are, a string after its length byte, a number as
    // one byte.
    private static byte[] Bytes(params object[] parts) => parts.SelectMany(p => p is byte[] b ? b : p is string s
        ? new[] { (byte)s.Length }.Concat(Encoding.UTF8.GetBytes(s)) : new[] { Convert.ToByte(p) }).ToArray();

    // A datagram of tank id, relayed as the server does: [1][id][length 2][record].
    private static byte[] Datagram(byte id, TankMaster record) =>
        Bytes(1, id, ConversionRules.ShortToBytes(84), record.ConvertToBytes());

    private static bool PlayOnline() => Get<Button>("PlayOnline").interactable;

    // A client or server end that speaks the protocol's frames.
    private class Peer
    {
        private readonly NetworkStream _stream;

        public Peer(TcpClient client)
        {
            client.NoDelay = true;
            _stream = client.GetStream();
            _stream.ReadTimeout = 10000;
        }

        public void Write(byte[] raw) => _stream.Write(raw, 0, raw.Length);

        public void Send(params object[] parts) => Write(Encrypt.EncryptCommand(Bytes(parts)));

        // Runs frames until a frame comes.
        public byte[] Read()
        {
            Assert.True(Until(() => _stream.DataAvailable));
            MemoryStream frame = new MemoryStream();
            for (int b = _stream.ReadByte(); b != 10; b = _stream.ReadByte())
            {
                frame.WriteByte((byte)b);
            }
            return Encrypt.DecryptCommand(frame.ToArray());
        }
    }

    // A multiplayer server of the test's own that the game is connected to and registered with.
    private static Peer Serve()
    {
        TcpListener listener = Keep(new TcpListener(IPAddress.Loopback, 0));
        listener.Start();
        StartOnline(((IPEndPoint)listener.LocalEndpoint).Port);
        Get<TCPConnect>("TCPConnect").SetupServer();
        Peer server = new Peer(Keep(listener.AcceptTcpClient()));
        Assert.Equal(2, server.Read()[0]);
        return server;
    }

    static NetworkTests()
    {
        Multiplayer.Start();
    }

    [Fact]
    public void OnlineRaceRegistersStartsAndAnotherClientDrivesAnOpponent()
    {
        StartOnline(Multiplayer.Port);
        Get<TCPConnect>("TCPConnect").SetupServer();
        Assert.True(Until(() => Tanks().Length == 1));
        Assert.Equal(3600f, Settings.GetEnergy(0f));
        TankMain own = Tanks()[0];
        Assert.Equal(OnlineType.Player, own.GetOnlineType());
        Assert.Single(new[] { "Track1", "Track2", "Track3" }, t => GameObject.Find(t) != null);
        // Another client joins the room and is relayed the game's own tank.
        Peer peer = new Peer(Keep(new TcpClient("127.0.0.1", Multiplayer.Port)));
        peer.Send(2, "Peer", "PeerAcc", ConversionRules.ShortToBytes(0));
        byte[] account = peer.Read();
        peer.Send(3, account.Skip(1).ToArray(), "PeerDevice");
        byte[] start = peer.Read();
        byte id = ConversionRules.GetPlayerID(start);
        Assert.Equal(new byte[] { 1, own.GetServerID(), 0, 84 }, peer.Read().Take(4));
        // Its datagrams create a tank of its type and drive it.
        TankMaster record = new TankMaster { Position_X = 1000, Position_Z = 2000, TankType = 2, MoveVector_X = unchecked((byte)-50), MoveVector_Y = 100 };
        TankMain opponent = null;
        Assert.True(Until(() =>
        {
            peer.Send(1, ConversionRules.GetRoomID(start), id, "PeerDevice", ConversionRules.ShortToBytes(84), record.ConvertToBytes());
            opponent = Tanks().FirstOrDefault(t => t.GetServerID() == id);
            return opponent != null && (opponent.transform.position - new Vector3(10f, 0f, 20f)).magnitude < 0.5f;
        }));
        Assert.Equal(OnlineType.Opponent, opponent.GetOnlineType());
        Assert.Equal("Tank2(Clone)", opponent.name);
        // It steers left as its player does.
        Vector2 move = (Vector2)typeof(TankMain).GetField("_moveVector", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(opponent);
        Assert.Equal(-0.5f, move.x);
        // The datagrams still on their way land in this test's world, not the next one's.
        Until(() => false, 0.3);
    }

    [Fact]
    public void AnOnlineRaceCanBeLeftAndPlayedAgain()
    {
        StartOnline(Multiplayer.Port);
        TCPConnect connect = Get<TCPConnect>("TCPConnect");
        connect.SetupServer();
        Assert.True(Until(() => Tanks().Length == 1));
        connect.EndGame();
        Assert.True(Until(() => Tanks().Length == 0));
        connect.SetupServer();
        Assert.True(Until(() => Tanks().Length == 1));
    }

    [Fact]
    public void AnOnlineRaceThatNoServerTakesGoesBackToTheMainMenu()
    {
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        StartOnline(port);
        Get<TCPConnect>("TCPConnect").SetupServer();
        Assert.True(On("MainMenu") && !On("HUDCanvas"));
    }

    [Fact]
    public void ConfigCheckEnablesPlayAsksForAnUpdateOrReportsNoInternet()
    {
        Application.systemLanguage = SystemLanguage.English;
        StartOnline(Multiplayer.Port);
        Assert.False(On("UpdateWindow") || On("NoInternetWindow"));
        Verify verify = Get<Verify>("Verify");
        string url = Verify.ConfigsUrl;
        Host.Set(verify, "_version", "0.9");
        verify.StartVerify();
        Assert.True(Until(() => On("UpdateWindow")));
        Assert.False(PlayOnline());
        Assert.Equal("Update", Text("UpdateButtonText"));
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        Verify.ConfigsUrl = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/WTRServerConfigs";
        closed.Stop();
        verify.StartVerify();
        Assert.True(Until(() => On("NoInternetWindow")));
        Assert.False(On("UpdateWindow") || PlayOnline());
        Assert.Equal("Retry", Text("NoInternetButtonText"));
        // After a retry that succeeds, an online race is checked again 15 s on.
        string lost = Verify.ConfigsUrl;
        Verify.ConfigsUrl = url;
        Host.Set(verify, "_version", "1.0");
        verify.StartVerify();
        Assert.True(Until(PlayOnline));
        Get<TCPConnect>("TCPConnect").SetupServer();
        Assert.True(Until(() => Tanks().Length == 1));
        Verify.ConfigsUrl = lost;
        Frames(750);
        Assert.True(Until(() => On("NoInternetWindow")));
    }

    [Fact]
    public void TcpConnectJoinsFramesSplitAcrossReadsAndSplitsFramesJoinedInOneRead()
    {
        Peer server = Serve();
        Action<byte[], int> split = (frame, at) =>
        {
            server.Write(frame.Take(at).ToArray());
            Until(() => false, 0.1);
            server.Write(frame.Skip(at).ToArray());
        };
        // The register reply in two reads: the game answers with its account id.
        split(Encrypt.EncryptCommand(Bytes(2, ConversionRules.LongToBytes(77))), 10);
        byte[] startGame = server.Read();
        Assert.Equal(3, startGame[0]);
        Assert.Equal(77L, ConversionRules.GetLongFromBytes(startGame, 1));
        server.Send(3, ConversionRules.LongToBytes(5), 11, ConversionRules.IntToBytes(1));
        Assert.True(Until(() => Tanks().Length == 1));
        // Its tank's datagram holds its fields and no more: [1][room 8][id][device][length 2][record].
        byte[] datagram = server.Read();
        Assert.Equal(1, datagram[0]);
        Assert.Equal(1 + 8 + 1 + 1 + datagram[10] + 2 + 84, datagram.Length);
        // Two datagrams, a frame that does not decode and the start of a datagram in one read, the
        // rest of it in the next: three opponents.
        TankMaster record = new TankMaster { TankType = 1 };
        byte[] last = Encrypt.EncryptCommand(Datagram(44, record));
        split(Encrypt.EncryptCommand(Datagram(22, record)).Concat(Encrypt.EncryptCommand(Datagram(33, record)))
            .Concat(Encoding.ASCII.GetBytes("not a frame\n")).Concat(last).ToArray(), last.Length * 2 + 12 + 20);
        Assert.True(Until(() => Tanks().Length == 4));
        Assert.Equal("11 Player,22 Opponent,33 Opponent,44 Opponent", string.Join(",", Tanks().Select(t => t.GetServerID() + " " + t.GetOnlineType())));
    }

    [Fact]
    public void AnOpponentAlreadyInTheRoomIsDrivenOnceTheTrackIsLoaded()
    {
        Peer server = Serve();
        TankMaster record = new TankMaster { Position_X = 1000, TankType = 1 };
        server.Write(Encrypt.EncryptCommand(Bytes(3, ConversionRules.LongToBytes(5), 11, ConversionRules.IntToBytes(1)))
            .Concat(Encrypt.EncryptCommand(Datagram(22, record))).ToArray());
        Assert.True(Until(() =>
        {
            server.Send(Datagram(22, record));
            return Tanks().Length == 2 && (Tanks()[1].transform.position - new Vector3(10f, 0f, 0f)).magnitude < 0.5f;
        }));
    }

    [Fact]
    public void TankMasterRoundTripsIn84BytesAndShortRecordsAreBadNews()
    {
        TankMaster sent = new TankMaster();
        FieldInfo[] fields = typeof(TankMaster).GetFields();
        for (int i = 0; i < fields.Length; i++)
        {
            fields[i].SetValue(sent, fields[i].FieldType == typeof(int) ? (object)(-1000003 * (i + 1)) : (byte)(100 + i));
        }
        byte[] bytes = sent.ConvertToBytes();
        Assert.Equal(84, bytes.Length);
        Assert.Equal(ConversionRules.IntToBytes(sent.Position_X), bytes.Take(4));
        Assert.Equal(sent.DamageLevel, bytes[83]);
        TankMaster got = new TankMaster();
        got.ConvertToTankMaster(new byte[4].Concat(bytes).ToArray(), 4);
        Assert.All(fields, f => Assert.Equal(f.GetValue(sent), f.GetValue(got)));
        // A short record is counted as bad network news: past 100 in 5 s the no-WiFi window
        // shows, and it hides 5 s after the first.
        Start();
        Frames(250);
        for (int i = 0; i < 100; i++)
        {
            got.ConvertToTankMaster(new byte[40], 4);
        }
        Assert.False(On("NoWiFi"));
        got.ConvertToTankMaster(new byte[40], 4);
        Assert.True(On("NoWiFi"));
        Frames(251);
        Assert.False(On("NoWiFi"));
    }

    [Fact]
    public void EncryptRoundTripsAndRejectsFramesThatDoNotDecode()
    {
        foreach (int n in new[] { 0, 15, 16, 300 })
        {
            byte[] data = Enumerable.Range(0, n).Select(i => (byte)(i * 7 + 10)).ToArray();
            byte[] frame = Encrypt.EncryptCommand(data);
            Assert.Equal(10, frame[frame.Length - 1]);
            Assert.DoesNotContain((byte)10, frame.Take(frame.Length - 1));
            Assert.Equal(data, Encrypt.DecryptCommand(frame.Take(frame.Length - 1).ToArray()));
        }
        byte[] good = Encrypt.EncryptCommand(new byte[] { 1, 2, 3 });
        byte[] cipher = Convert.FromBase64String(Encoding.ASCII.GetString(good, 0, good.Length - 1));
        cipher[cipher.Length - 1] ^= 1;
        Assert.Null(Encrypt.DecryptCommand(Encoding.ASCII.GetBytes(Convert.ToBase64String(cipher))));
        Assert.Null(Encrypt.DecryptCommand(good.Take(8).ToArray()));
        Assert.Null(Encrypt.DecryptCommand(Encoding.ASCII.GetBytes("not base64!")));
        Assert.Null(Encrypt.DecryptCommand(new byte[0]));
    }

    [Fact]
    public void ConversionRulesAreBigEndianAndReadTheServerReplies()
    {
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, ConversionRules.LongToBytes(0x0102030405060708));
        Assert.Equal(-2L, ConversionRules.BytesToLong(ConversionRules.LongToBytes(-2L)));
        Assert.Equal(new byte[] { 0x80, 0, 0, 1 }, ConversionRules.IntToBytes(int.MinValue + 1));
        Assert.Equal(int.MinValue + 1, ConversionRules.BytesToInt(ConversionRules.IntToBytes(int.MinValue + 1)));
        Assert.Equal(new byte[] { 1, 44 }, ConversionRules.ShortToBytes(300));
        Assert.Equal((short)-300, ConversionRules.GetShortFromBytes(Bytes(9, ConversionRules.ShortToBytes(-300)), 1));
        Assert.Equal(-300, ConversionRules.GetIntFromBytes(Bytes(9, ConversionRules.IntToBytes(-300)), 1));
        Assert.Equal(long.MaxValue, ConversionRules.GetLongFromBytes(Bytes(9, ConversionRules.LongToBytes(long.MaxValue)), 1));
        byte[] start = Bytes(3, ConversionRules.LongToBytes(123456789012L), 33, ConversionRules.IntToBytes(-7));
        Assert.Equal(123456789012L, ConversionRules.BytesToLong(ConversionRules.GetRoomID(start)));
        Assert.Equal(33, ConversionRules.GetPlayerID(start));
        Assert.Equal(-7, ConversionRules.GetTrassaNum(start));
        Assert.Equal(99L, ConversionRules.BytesToLong(ConversionRules.GetAccountID(Bytes(2, ConversionRules.LongToBytes(99)))));
        int offset = 1;
        Assert.Equal("Имя", ConversionRules.GetShortStringFromBytes(Bytes(2, (byte)6, Encoding.UTF8.GetBytes("Имя"), 7), ref offset));
        Assert.Equal(8, offset);
    }

    [Fact]
    public void WorkFromOtherThreadsRunsOnTheMainThreadAtTheNextFrame()
    {
        int main = Environment.CurrentManagedThreadId;
        // The helper is made on first use, which must be on the main thread.
        _ = UnityThreadHelper.Dispatcher;
        int ranOn = 0;
        Func<int> work = () =>
        {
            UnityThreadHelper.Dispatcher.Dispatch(() => ranOn = Environment.CurrentManagedThreadId);
            return Environment.CurrentManagedThreadId;
        };
        Assert.NotEqual(main, work.RunAsync().Result);
        Assert.Equal(0, ranOn);
        Frames(1);
        Assert.Equal(main, ranOn);
        // The null dispatcher runs work at once where it is handed over; AsTask only wraps it.
        int direct = 0;
        NullDispatcher.Null.Dispatch(() => direct = Environment.CurrentManagedThreadId);
        Assert.Equal(main, direct);
        Assert.Equal(6, NullDispatcher.Null.Dispatch(() => 6).Result);
        Action never = () => direct = 0;
        Assert.False(never.AsTask().IsDone);
        Action later = () => direct = -1;
        later.RunAsync().Wait();
        Assert.Equal(-1, direct);
    }
}
