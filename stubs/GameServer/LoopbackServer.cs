// Stand-in for the game's servers: what the config and multiplayer servers share, a listener on 127.0.0.1 that serves each client on a task of its own.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace GameServer
{
    public abstract class LoopbackServer
    {
        private readonly TcpListener _listener;
        private readonly string _name;

        protected LoopbackServer(string name, int port)
        {
            _name = name;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        public void Start()
        {
            _listener.Start();
            Console.WriteLine(_name + ": listening on 127.0.0.1:" + Port);
            Task.Run(AcceptLoop);
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client = await _listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client));
            }
        }

        protected abstract void Serve(TcpClient client);
    }
}
