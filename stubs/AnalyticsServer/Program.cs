// Stand-in for the game's analytics server (the studio's web service that ServerCommunication talks to at
// "http://www.studio.example/games/dandara/analytics/"). It is not rebuilt: this small console program listens on
// 127.0.0.1, answers the game's ping (GET), stores the POSTed `user_info` + `data` uploads (in memory and in
// <data dir>/analytics.json), and answers the viewer's filtered query (POST with `get=true`) with figures computed
// from what it stored. Every reply is the ServerResult the game parses: {"debug":[...],"error":[...],"output":"..."}.
// Point the game at it with the environment variable DANDARA_ANALYTICS_URL=http://127.0.0.1:<port>/.
//
// Usage: dotnet run --project stubs/AnalyticsServer -- <port> [data dir]
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Dandara.AnalyticsServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port) || port < 1 || port > 65535)
            {
                Console.Error.WriteLine("usage: AnalyticsServer <port> [data dir]");
                return 2;
            }
            string dataDir = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "dandara-analytics");

            var stopped = new ManualResetEventSlim(false);
            using (var server = new Server(port, dataDir))
            {
                server.log = Console.WriteLine;
                server.Start();
                Console.WriteLine("Analytics server stand-in listening on " + server.url + " (data: " + server.store.filePath + ")");
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stopped.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => stopped.Set();
                stopped.Wait();
            }
            return 0;
        }
    }
}
