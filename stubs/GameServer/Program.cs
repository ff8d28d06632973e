// Stand-in for the game's servers: starts the config server and the multiplayer server on 127.0.0.1.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int httpPort;
            int tcpPort;
            if (args.Length != 2 || !int.TryParse(args[0], out httpPort) || !int.TryParse(args[1], out tcpPort))
            {
                Console.Error.WriteLine("usage: GameServer HTTP_PORT TCP_PORT");
                return 2;
            }
            MultiplayerServer multiplayer = new MultiplayerServer(tcpPort);
            multiplayer.Start();
            ConfigServer config = new ConfigServer(httpPort, Path.Combine(AppContext.BaseDirectory, "WTRServerConfigs.json"), multiplayer.Port);
            config.Start();
            Console.WriteLine("config address: http://127.0.0.1:" + config.Port + "/WTRServerConfigs");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
