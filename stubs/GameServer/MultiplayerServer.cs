// Stand-in for the game's servers: the TCP multiplayer server (register, start game, relay of tank datagrams).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public class MultiplayerServer : LoopbackServer
    {
        private static readonly byte[] PLAYER_IDS = { 11, 22, 33, 44 };

        private readonly object _lock = new object();
        private readonly Dictionary<long, Room> _rooms = new Dictionary<long, Room>();
        private readonly Random _random = new Random();
        private Room _openRoom;
        private long _lastAccountID;
        private long _lastRoomID;

        public MultiplayerServer(int port) : base("tcp", port)
        {
        }

        protected override void Serve(TcpClient tcpClient)
        {
            _ = Serve(new Client(tcpClient));
        }

        /// <summary>
        /// Reads the client's stream, splits it into frames on byte 10 and handles each decrypted
        /// command until the client goes away.
        /// </summary>
        private async Task Serve(Client client)
        {
            Console.WriteLine("tcp: " + client.Name + " connected");
            MemoryStream frame = new MemoryStream();
            byte[] buffer = new byte[8192];
            try
            {
                int received;
                while ((received = await client.Stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < received; i++)
                    {
                        if (buffer[i] != 10)
                        {
                            frame.WriteByte(buffer[i]);
                            continue;
                        }
                        byte[] command = Encrypt.DecryptCommand(frame.ToArray());
                        frame.SetLength(0);
                        if (command == null || command.Length == 0)
                        {
                            Console.WriteLine("tcp: " + client.Name + " sent a frame that does not decode");
                            continue;
                        }
                        Handle(client, command);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("tcp: " + client.Name + " error: " + e.Message);
            }
            Leave(client);
        }

        private void Handle(Client client, byte[] command)
        {
            try
            {
                switch (command[0])
                {
                case 1:
                    Relay(client, command);
                    break;
                case 2:
                    Register(client, command);
                    break;
                case 3:
                    StartGame(client, command);
                    break;
                default:
                    Console.WriteLine("tcp: " + client.Name + " sent unknown command " + command[0]);
                    break;
                }
            }
            catch (IndexOutOfRangeException)
            {
                Console.WriteLine("tcp: " + client.Name + " sent a short command " + command[0]);
            }
        }

        // [2][name length][name][account length][account][info length 2][info] -> [2][account id 8]
        private void Register(Client client, byte[] command)
        {
            int offset = 1;
            string userName = ConversionRules.GetShortStringFromBytes(command, ref offset);
            string userAcc = ConversionRules.GetShortStringFromBytes(command, ref offset);
            long accountID = Interlocked.Increment(ref _lastAccountID);
            Console.WriteLine("tcp: " + client.Name + " register " + userName + " " + userAcc + " -> account " + accountID);
            client.Send(Join(new byte[] { 2 }, ConversionRules.LongToBytes(accountID)));
        }

        // [3][account 8][device length][device] -> [3][room id 8][player id 1][track seed 4]
        private void StartGame(Client client, byte[] command)
        {
            long accountID = ConversionRules.GetLongFromBytes(command, 1);
            int offset = 9;
            string device = ConversionRules.GetShortStringFromBytes(command, ref offset);
            lock (_lock)
            {
                if (client.Room == null)
                {
                    if (_openRoom == null || _openRoom.Players.Count == PLAYER_IDS.Length)
                    {
                        _openRoom = new Room(++_lastRoomID, _random.Next());
                        _rooms.Add(_openRoom.ID, _openRoom);
                        Console.WriteLine("tcp: room " + _openRoom.ID + " opened, track seed " + _openRoom.TrackSeed);
                    }
                    foreach (byte id in PLAYER_IDS)
                    {
                        if (!_openRoom.Players.ContainsKey(id))
                        {
                            client.PlayerID = id;
                            break;
                        }
                    }
                    client.Room = _openRoom;
                    _openRoom.Players.Add(client.PlayerID, client);
                }
            }
            Console.WriteLine("tcp: " + client.Name + " start game, account " + accountID + ", device " + device + " -> room " + client.Room.ID + ", player " + client.PlayerID);
            client.Send(Join(new byte[] { 3 }, ConversionRules.LongToBytes(client.Room.ID), new byte[] { client.PlayerID }, ConversionRules.IntToBytes(client.Room.TrackSeed)));
        }

        // [1][room 8][id][device length][device][length 2][record] -> others in the room: [1][id][length 2][record]
        private void Relay(Client client, byte[] command)
        {
            long roomID = ConversionRules.GetLongFromBytes(command, 1);
            byte tankID = command[9];
            int offset = 10;
            ConversionRules.GetShortStringFromBytes(command, ref offset);
            short length = ConversionRules.GetShortFromBytes(command, offset);
            offset += 2;
            if (length < 0 || offset + length > command.Length)
            {
                Console.WriteLine("tcp: " + client.Name + " sent a datagram shorter than its length " + length);
                return;
            }
            byte[] datagram = new byte[4 + length];
            datagram[0] = 1;
            datagram[1] = tankID;
            Buffer.BlockCopy(ConversionRules.ShortToBytes(length), 0, datagram, 2, 2);
            Buffer.BlockCopy(command, offset, datagram, 4, length);
            List<Client> others = new List<Client>();
            lock (_lock)
            {
                Room room;
                if (!_rooms.TryGetValue(roomID, out room))
                {
                    Console.WriteLine("tcp: " + client.Name + " sent a datagram for unknown room " + roomID);
                    return;
                }
                foreach (Client other in room.Players.Values)
                {
                    if (other != client)
                    {
                        others.Add(other);
                    }
                }
            }
            foreach (Client other in others)
            {
                other.Send(datagram);
            }
            Console.WriteLine("tcp: room " + roomID + " tank " + tankID + " datagram (" + length + " bytes) relayed to " + others.Count + " player(s)");
        }

        private void Leave(Client client)
        {
            lock (_lock)
            {
                if (client.Room != null)
                {
                    client.Room.Players.Remove(client.PlayerID);
                    if (client.Room.Players.Count == 0 && client.Room != _openRoom)
                    {
                        _rooms.Remove(client.Room.ID);
                    }
                }
            }
            client.Close();
            Console.WriteLine("tcp: " + client.Name + " disconnected" + (client.Room != null ? ", player " + client.PlayerID + " left room " + client.Room.ID : ""));
        }

        private static byte[] Join(params byte[][] parts)
        {
            MemoryStream stream = new MemoryStream();
            foreach (byte[] part in parts)
            {
                stream.Write(part, 0, part.Length);
            }
            return stream.ToArray();
        }

        private class Room
        {
            public readonly long ID;
            public readonly int TrackSeed;
            public readonly Dictionary<byte, Client> Players = new Dictionary<byte, Client>();

            public Room(long id, int trackSeed)
            {
                ID = id;
                TrackSeed = trackSeed;
            }
        }

        private class Client
        {
            public readonly string Name;
            public readonly NetworkStream Stream;
            public Room Room;
            public byte PlayerID;
            private readonly TcpClient _tcpClient;

            public Client(TcpClient tcpClient)
            {
                _tcpClient = tcpClient;
                Stream = tcpClient.GetStream();
                Name = tcpClient.Client.RemoteEndPoint.ToString();
            }

            public void Send(byte[] data)
            {
                byte[] frame = Encrypt.EncryptCommand(data);
                try
                {
                    lock (Stream)
                    {
                        Stream.Write(frame, 0, frame.Length);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("tcp: " + Name + " send failed: " + e.Message);
                }
            }

            public void Close()
            {
                _tcpClient.Close();
            }
        }
    }
}
