// Stand-in for the game's servers: the HTTP config server that Verify asks for WTRServerConfigs.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace GameServer
{
    public class ConfigServer
    {
        private const string PATH = "/WTRServerConfigs";
        private readonly TcpListener _listener;
        private readonly string _configPath;
        private readonly int _multiplayerPort;

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        public ConfigServer(int port, string configPath, int multiplayerPort)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _configPath = configPath;
            _multiplayerPort = multiplayerPort;
        }

        public void Start()
        {
            _listener.Start();
            Console.WriteLine("http: listening on 127.0.0.1:" + Port);
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(client));
            }
        }

        private void Answer(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    string[] requestLine = ReadHead(stream).Split(' ');
                    string path = requestLine.Length > 1 ? requestLine[1].Split('?')[0] : "";
                    if (requestLine[0] != "GET" || path != PATH)
                    {
                        Console.WriteLine("http: " + requestLine[0] + " " + path + " -> 404");
                        Write(stream, "404 Not Found", "text/plain", "not found");
                        return;
                    }
                    // The multiplayer entries always name the port this server really listens on.
                    VerifyServers servers = JsonConvert.DeserializeObject<VerifyServers>(File.ReadAllText(_configPath));
                    foreach (JsonCollection server in servers.Servers["MultiplayerServer"].JsonDict.Values)
                    {
                        server.Port = _multiplayerPort;
                    }
                    Write(stream, "200 OK", "application/json", JsonConvert.SerializeObject(servers, Formatting.Indented));
                    Console.WriteLine("http: GET " + PATH + " -> 200 (version " + servers.Servers["MultiplayerServer"].JsonDict["Primary"].Version + ", multiplayer port " + _multiplayerPort + ")");
                }
                catch (Exception e)
                {
                    Console.WriteLine("http: request failed: " + e.Message);
                }
            }
        }

        // Reads the request head up to the blank line and returns its first line.
        private static string ReadHead(NetworkStream stream)
        {
            StringBuilder head = new StringBuilder();
            while (head.Length < 8192 && !head.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    break;
                }
                head.Append((char)b);
            }
            return head.ToString().Split("\r\n")[0];
        }

        private static void Write(NetworkStream stream, string status, string contentType, string body)
        {
            byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
            string head = "HTTP/1.1 " + status + "\r\nContent-Type: " + contentType + "; charset=utf-8\r\nContent-Length: " + bodyBytes.Length + "\r\nConnection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(bodyBytes, 0, bodyBytes.Length);
        }
    }
}
