/*
 * Shared helpers for the tests. Start fills ServerOptions with a new temp certificate file and a
 * 300 ms data interval, lets the caller change them, starts a StandInServer and records its
 * certificate hash, which the validation callback set in the static constructor checks. Url builds
 * the HTTPS stream address on localhost, and Open connects a client with default config and
 * session id. Until polls a condition, and Stopped checks that a count has stopped growing.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Threading;
using SelmeRen.Streamer.Client;
using SelmeRen.Streamer.Client.Auth;
using StreamerServer;

namespace SelmeRen.Tests
{
    /// <summary>Starts the stand-in streaming server for a test; the client trusts only the certificates it made.</summary>
    internal static class StandIn
    {
        private static readonly ConcurrentDictionary<string, bool> trusted = new ConcurrentDictionary<string, bool>();

        static StandIn()
        {
            // The callback is set on ServicePointManager for the whole process, so it serves every
            // test. It accepts a certificate only when its hash string is a key in trusted, and it
            // rejects a null certificate.
            ServicePointManager.ServerCertificateValidationCallback =
                (sender, cert, chain, errors) => cert != null && trusted.ContainsKey(cert.GetCertHashString());
        }

        public static StandInServer Start(Action<ServerOptions> configure = null)
        {
            ServerOptions o = new ServerOptions { CertFile = Path.GetTempFileName(), DataIntervalMs = 300 };
            if (configure != null)
            {
                // configure runs after the defaults are set, so a test overrides only the options
                // it touches.
                configure(o);
            }
            StandInServer server = new StandInServer(o);
            server.Start();
            // The hash is recorded after Start, once the server holds its certificate, and before
            // the caller can connect.
            trusted[server.Certificate.GetCertHashString()] = true;
            return server;
        }

        public static string Url(StandInServer server)
        {
            return "https://localhost:" + server.Port + "/cache/stream/v1";
        }

        public static MarketdataStream Open(StandInServer server, StreamConfig config = null, AuthCredentials credentials = null)
        {
            MarketdataStream stream = StreamerAPI.Create(config ?? new StreamConfig());
            stream.Open(Url(server), credentials ?? new SidCredentials("sid-1"));
            return stream;
        }

        /// <summary>True when the count no longer grows, once what was in flight has arrived.</summary>
        public static bool Stopped(Func<int> count)
        {
            // The first sleep lets items already in flight land before the baseline is taken; if
            // the count is unchanged a second later, it counts as stopped.
            Thread.Sleep(200);
            int before = count();
            Thread.Sleep(1000);
            return count() == before;
        }

        /// <summary>
        /// Polls every 20 ms and returns false once timeoutMs (10 s by default) has passed. The
        /// condition is checked before the deadline, so a condition that is already true returns at
        /// once.
        /// </summary>
        public static bool Until(Func<bool> condition, int timeoutMs = 10000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
