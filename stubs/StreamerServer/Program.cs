// Stand-in for SelmeRen's streaming server (see README): the console start. Not the real service.
using System;

namespace StreamerServer
{
    public static class Program
    {
        // Options: --port N --cert-file F --feed F --flow-control-check-interval N
        //          --max-entitlements-per-subscription N --symbol-limit N --data-interval-ms N --response-delay-ms N --refused-reopens N
        //          --auth-port N (443 for the enduser sign-in) --auth-user U --auth-password P
        public static void Main(string[] args)
        {
            ServerOptions o = new ServerOptions();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--port": o.Port = int.Parse(v); break;
                    case "--cert-file": o.CertFile = v; break;
                    case "--feed": o.FeedFile = v; break;
                    case "--flow-control-check-interval": o.FlowControlCheckInterval = int.Parse(v); break;
                    case "--max-entitlements-per-subscription": o.MaxEntitlementsPerSubscription = int.Parse(v); break;
                    case "--symbol-limit": o.SymbolLimit = int.Parse(v); break;
                    case "--data-interval-ms": o.DataIntervalMs = int.Parse(v); break;
                    case "--response-delay-ms": o.ResponseDelayMs = int.Parse(v); break;
                    case "--refused-reopens": o.RefusedReopens = int.Parse(v); break;
                    case "--auth-port": o.AuthPort = int.Parse(v); break;
                    case "--auth-user": o.AuthUser = v; break;
                    case "--auth-password": o.AuthPassword = v; break;
                    default: throw new ArgumentException("Unknown option " + args[i]);
                }
            }

            using (StandInServer server = new StandInServer(o))
            {
                server.Start();
                Console.WriteLine("Stand-in streamer listening on https://localhost:{0}/cache/stream/v1 (certificate: {1})", server.Port, o.CertFile);
                server.WaitForShutdown();
            }
        }
    }
}
