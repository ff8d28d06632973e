// Stand-in for the game's servers: the HTTP config server that Verify asks for WTRServerConfigs.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;

namespace GameServer
{
    public class ConfigServer : LoopbackServer
    {
        private const string PATH = "/WTRServerConfigs";
        private readonly string _configPath;
        private readonly int _multiplayerPort;

        public ConfigServer(int port, string configPath, int multiplayerPort) : base("http", port)
        {
            _configPath = configPath;
            _multiplayerPort = multiplayerPort;
        }

        protected override void Serve(TcpClient client)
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
