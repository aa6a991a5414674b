// Stand-in for SelmeRen's streaming server (see README): a small HTTPS server that speaks the wire the
// client reads and writes (shared/WIRE.md), serving the records of a feed file. Not the real service.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace StreamerServer
{
    public class ServerOptions
    {
        public int Port = 0;
        public string CertFile = "streamer-cert.pem";
        public string FeedFile = Path.Combine(AppContext.BaseDirectory, "feed.txt");
        public int FlowControlCheckInterval = 5;
        public int MaxEntitlementsPerSubscription = 250;
        public int SymbolLimit = 100;
        public int MaxConnections = 10;
        public int DataIntervalMs = 1000;
        public int ResponseDelayMs = 0;
        public int AuthPort = 0;
        public string AuthUser = "user";
        public string AuthPassword = "password";
    }

    public class StandInServer : IDisposable
    {
        public const int HEARTBEAT_MS = 1000;

        private readonly ServerOptions options;
        private readonly Feed feed;
        private readonly ConcurrentDictionary<string, Connection> connections = new ConcurrentDictionary<string, Connection>();
        private readonly ConcurrentDictionary<string, Connection> ended = new ConcurrentDictionary<string, Connection>();
        private WebApplication app;
        private int nextTrackingId;

        public StandInServer(ServerOptions options)
        {
            this.options = options;
            this.feed = new Feed(options.FeedFile);
        }

        public int Port { get; private set; }
        public X509Certificate2 Certificate { get; private set; }

        public void Start()
        {
            Certificate = MakeCertificate();
            File.WriteAllText(options.CertFile, Certificate.ExportCertificatePem() + "\n");

            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k =>
            {
                k.Listen(IPAddress.Loopback, options.Port, l => l.UseHttps(Certificate));
                if (options.AuthPort != 0)
                {
                    k.Listen(IPAddress.Loopback, options.AuthPort, l => l.UseHttps(Certificate));
                }
            });
            app = builder.Build();
            app.Run(Handle);
            app.StartAsync().Wait();
            Port = new Uri(app.Urls.First(u => new Uri(u).Port != options.AuthPort)).Port;
        }

        /// <summary>Blocks until the process is asked to stop (Ctrl+C, SIGTERM).</summary>
        public void WaitForShutdown()
        {
            app.WaitForShutdown();
        }

        public void Dispose()
        {
            foreach (Connection c in connections.Values)
            {
                End(c);
            }
            if (app != null)
            {
                app.StopAsync().Wait();
                app = null;
            }
        }

        /// <summary>Closes every client's connection with a C6 connection close carrying the code.</summary>
        public void CloseConnections(int code, string reason)
        {
            foreach (Connection c in connections.Values)
            {
                c.SendJson("{\"@T\":\"C6\",\"code\":" + code + ",\"reason\":\"" + reason + "\"}", 0).Wait();
                End(c);
            }
        }

        /// <summary>Breaks every client's stream mid-read: the connection is aborted.</summary>
        public void BreakConnections()
        {
            foreach (Connection c in connections.Values)
            {
                c.Context.Abort();
                End(c);
            }
        }

        private void End(Connection conn)
        {
            Connection ignored;
            connections.TryRemove(conn.Tid, out ignored);
            ended[conn.Tid] = conn;
            conn.Done.Cancel();
        }

        private static X509Certificate2 MakeCertificate()
        {
            using (RSA key = RSA.Create(2048))
            {
                CertificateRequest req = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                SubjectAlternativeNameBuilder san = new SubjectAlternativeNameBuilder();
                san.AddDnsName("localhost");
                san.AddIpAddress(IPAddress.Loopback);
                req.CertificateExtensions.Add(san.Build());
                req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                using (X509Certificate2 cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30)))
                {
                    return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
                }
            }
        }

        private async Task Handle(HttpContext ctx)
        {
            string transport = ctx.Request.Headers["X-Atmosphere-Transport"];
            string tid = ctx.Request.Headers["X-Atmosphere-tracking-id"];
            Connection conn;
            if (ctx.Request.Path.StartsWithSegments("/auth/p/authenticate/v0"))
            {
                await Authenticate(ctx);
            }
            else if (transport == "streaming")
            {
                await Open(ctx);
            }
            else if (transport == "polling" && tid != null && connections.TryGetValue(tid, out conn))
            {
                byte[] body;
                using (MemoryStream ms = new MemoryStream())
                {
                    await ctx.Request.Body.CopyToAsync(ms);
                    body = ms.ToArray();
                }
                Task answer = OnRequest(conn, Encoding.UTF8.GetString(body));
                if (options.ResponseDelayMs == 0)
                {
                    await answer;
                }
            }
            else if (transport == "close")
            {
                if (tid != null && connections.TryGetValue(tid, out conn))
                {
                    End(conn);
                }
            }
            else
            {
                ctx.Response.StatusCode = 404;
            }
        }

        // Stand-in for the enduser sign-in service: a sid for the user and password the stand-in was started with.
        private async Task Authenticate(HttpContext ctx)
        {
            using (JsonDocument doc = await JsonDocument.ParseAsync(ctx.Request.Body))
            {
                JsonElement req = doc.RootElement;
                bool ok = req.GetProperty("username").GetString() == options.AuthUser && req.GetProperty("password").GetString() == options.AuthPassword;
                await ctx.Response.WriteAsync("{\"@c\":\".AuthenticateEnduserResponse\",\"code\":{\"value\":" + (ok ? "0,\"name\":\"OK\"" : "1,\"name\":\"FAILED\"")
                    + "}" + (ok ? ",\"sid\":\"sid-" + req.GetProperty("username").GetString() + "\",\"ssid\":\"ssid\"" : "") + "}");
            }
        }

        private static string AuthToken(HttpRequest req)
        {
            foreach (string name in new[] { "X-Stream-Sid", "X-Stream-Wmid", "Authorization" })
            {
                string v = req.Headers[name];
                if (!string.IsNullOrEmpty(v))
                {
                    return v;
                }
            }
            return null;
        }

        private async Task Open(HttpContext ctx)
        {
            Connection conn = new Connection(ctx, "t" + Interlocked.Increment(ref nextTrackingId));
            conn.Token = AuthToken(ctx.Request);
            ctx.Response.Headers["X-Atmosphere-tracking-id"] = conn.Tid;
            ctx.Response.ContentType = "text/plain";
            await ctx.Response.StartAsync();
            await conn.SendFrame(conn.Tid + "|");

            if (conn.Token == null)
            {
                await conn.SendJson("{\"@T\":\"C5\",\"code\":401,\"reason\":\"Unauthorized\"" + ConnectMembers() + "}", 0);
                return;
            }

            connections[conn.Tid] = conn;
            string previous = ctx.Request.Headers["X-Stream-Previous-Connection-Id"];
            Connection old;
            if (previous != null && ended.TryRemove(previous, out old))
            {
                // A reopen: the old connection's subscriptions move to the new tracking id.
                foreach (string key in old.Subscriptions.Keys)
                {
                    conn.Subscriptions[key] = true;
                }
                foreach (string exchange in old.Exchanges.Keys)
                {
                    conn.Exchanges[exchange] = true;
                }
                conn.AlertsOn = old.AlertsOn;
                await conn.SendJson("{\"@T\":\"C29\",\"code\":200,\"reason\":\"OK\"" + ConnectMembers() + ",\"entitlements\":["
                    + string.Join(",", conn.Subscriptions.Keys.Select(k => Entitlement(k.Split('|')[0], k.Split('|')[1])))
                    + "],\"exchangeEntitlements\":" + JsonSerializer.Serialize(conn.Exchanges.Keys) + "}", 0);
            }
            else
            {
                await conn.SendJson("{\"@T\":\"C5\",\"code\":200,\"reason\":\"OK\"" + ConnectMembers() + "}", 0);
            }
            CancellationToken done = CancellationTokenSource.CreateLinkedTokenSource(conn.Done.Token, ctx.RequestAborted).Token;
            try
            {
                await Task.WhenAll(
                    Every(HEARTBEAT_MS, done, () => conn.SendJson("{\"@T\":\"C1\",\"timestamp\":" + Now() + "}", 0)),
                    Every(options.DataIntervalMs, done, () => Send(conn, Subscribed(conn.Subscriptions.Keys.ToList())
                        .Concat(conn.Exchanges.Keys.SelectMany(ExchangeTrades)).Concat(conn.AlertsOn ? Alerts(conn) : new FeedRecord[0]))));
            }
            finally
            {
                End(conn);
            }
        }

        private string ConnectMembers()
        {
            return ",\"requestId\":0,\"version\":\"1\",\"flowControlCheckInterval\":" + options.FlowControlCheckInterval
                + ",\"serverInstance\":\"stand-in\",\"conflationMs\":0,\"rejectExcessiveConnection\":false,\"maxEntitlementsPerSubscription\":"
                + options.MaxEntitlementsPerSubscription;
        }

        private static async Task Every(int ms, CancellationToken done, Func<Task> action)
        {
            while (!done.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(ms, done);
                    await action();
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        private async Task Send(Connection conn, IEnumerable<FeedRecord> records)
        {
            foreach (FeedRecord r in records.ToList())
            {
                await conn.SendMarketdata(feed.Melletia(r));
            }
        }

        private IEnumerable<FeedRecord> Subscribed(List<string> subscriptionKeys)
        {
            return subscriptionKeys.SelectMany(key => feed.Of(key.Split('|')[0], KindOf(key.Split('|')[1])));
        }

        private IEnumerable<FeedRecord> ExchangeTrades(string exchange)
        {
            return feed.Records.Where(r => r.Kind == "Trade" && feed.Symbols[r.Symbol].Get("Excode") == exchange);
        }

        private IEnumerable<FeedRecord> Alerts(Connection conn)
        {
            return conn.Subscriptions.Keys.Select(k => k.Split('|')[0]).Distinct().SelectMany(symbol => feed.Of(symbol, "Alert"));
        }

        private static string KindOf(string marketdataType)
        {
            switch (marketdataType)
            {
                case "Quote_L1": return "Quote";
                case "PriceData": return "PriceData";
                case "ORDERBOOK": return "BookOrder";
                default: return null;
            }
        }

        private async Task OnRequest(Connection conn, string smessage)
        {
            // type|sequence|timestamp|id|encoding|mimetype|payload
            int start = 0;
            string[] header = new string[6];
            for (int i = 0; i < 6; i++)
            {
                int end = smessage.IndexOf('|', start);
                header[i] = smessage.Substring(start, end - start);
                start = end + 1;
            }
            int id = int.Parse(header[3]);
            await Task.Delay(options.ResponseDelayMs);
            using (JsonDocument doc = JsonDocument.Parse(smessage.Substring(start)))
            {
                JsonElement json = doc.RootElement;
                switch (json.GetProperty("@T").GetString())
                {
                    case "C2":
                        await Subscribe(conn, id, json.GetProperty("action").GetString() == "SUBSCRIBE",
                            json.GetProperty("symbols").EnumerateArray().Select(e => e.GetString()).ToList(),
                            json.GetProperty("types").EnumerateArray().Select(e => e.GetString()).ToList());
                        break;
                    case "C12":
                        await Stats(conn, id);
                        break;
                    case "C14":
                        await Exchange(conn, id, json.GetProperty("action").GetString() == "SUBSCRIBE", json.GetProperty("exchange").GetString());
                        break;
                    case "C19":
                        string operation = json.GetProperty("operation").GetString();
                        conn.AlertsOn = operation != "unsubscribe";
                        await conn.SendJson("{\"@T\":\"C20\",\"code\":200,\"reason\":\"OK\",\"requestId\":" + id + ",\"operation\":\"" + operation + "\"}", id);
                        break;
                    case "C41":
                        JsonElement authParams = json.GetProperty("authParams");
                        bool ok = authParams.GetProperty("previousToken").GetString() == conn.Token;
                        if (ok)
                        {
                            conn.Token = authParams.GetProperty("oauthToken").GetString();
                        }
                        await conn.SendJson("{\"@T\":\"C42\",\"code\":" + (ok ? "200,\"reason\":\"OK\"" : "401,\"reason\":\"Unauthorized\"") + ",\"requestId\":" + id + "}", id);
                        break;
                }
            }
        }

        private async Task Subscribe(Connection conn, int id, bool subscribe, List<string> symbols, List<string> types)
        {
            List<string> invalid = new List<string>();
            List<string> rejected = new List<string>();
            List<string> added = new List<string>();
            StringBuilder entitlements = new StringBuilder();
            foreach (string symbol in symbols)
            {
                if (!feed.Symbols.ContainsKey(symbol))
                {
                    invalid.Add(symbol);
                    continue;
                }
                if (subscribe && !conn.L1Symbols().Contains(symbol) && conn.L1Symbols().Count >= options.SymbolLimit)
                {
                    rejected.Add(symbol);
                    continue;
                }
                foreach (string type in types)
                {
                    string key = symbol + "|" + type;
                    if (subscribe)
                    {
                        conn.Subscriptions[key] = true;
                        added.Add(key);
                    }
                    else
                    {
                        bool ignored;
                        conn.Subscriptions.TryRemove(key, out ignored);
                    }
                    entitlements.Append(entitlements.Length == 0 ? "" : ",").Append(Entitlement(symbol, type));
                }
            }

            if (subscribe)
            {
                await conn.SendJson("{\"@T\":\"C3\",\"code\":200,\"reason\":\"OK\",\"requestId\":" + id + ",\"entitlements\":[" + entitlements
                    + "],\"invalidSymbols\":" + JsonSerializer.Serialize(invalid) + ",\"rejectedSymbols\":" + JsonSerializer.Serialize(rejected) + "}", id);
                await Send(conn, Subscribed(added));
                await conn.SendJson("{\"@T\":\"C9\",\"requestId\":" + id + ",\"timestamp\":" + Now() + "}", 0);
            }
            else
            {
                await conn.SendJson("{\"@T\":\"C4\",\"code\":200,\"reason\":\"OK\",\"requestId\":" + id + ",\"unsubscribed\":[" + entitlements + "]}", id);
            }
        }

        private static string Entitlement(string symbol, string type)
        {
            return "{\"symbol\":\"" + symbol + "\",\"marketdatatype\":\"" + type + "\",\"entitlement\":\"RT\"}";
        }

        private async Task Exchange(Connection conn, int id, bool subscribe, string exchange)
        {
            bool ignored;
            if (subscribe)
            {
                conn.Exchanges[exchange] = true;
            }
            else
            {
                conn.Exchanges.TryRemove(exchange, out ignored);
            }
            await conn.SendJson("{\"@T\":\"" + (subscribe ? "C15" : "C16") + "\",\"code\":200,\"reason\":\"OK\",\"requestId\":" + id + "}", id);
            if (subscribe)
            {
                await Send(conn, ExchangeTrades(exchange));
            }
        }

        private async Task Stats(Connection conn, int id)
        {
            int l1 = conn.L1Symbols().Count;
            int l2 = conn.Subscriptions.Keys.Where(k => k.EndsWith("|ORDERBOOK")).Count();
            await conn.SendJson("{\"@T\":\"C13\",\"code\":200,\"reason\":\"OK\",\"requestId\":" + id
                + ",\"numberOfSubscribedSymbolsL1\":" + l1 + ",\"numberOfAvailableSymbolsL1\":" + (options.SymbolLimit - l1)
                + ",\"numberOfSubscribedSymbolsL2\":" + l2 + ",\"numberOfAvailableSymbolsL2\":" + (options.SymbolLimit - l2)
                + ",\"numberOfOpenedConnections\":" + connections.Count + ",\"numberOfAvailableConnections\":" + (options.MaxConnections - connections.Count)
                + ",\"numberOfSubscribedExchanges\":" + conn.Exchanges.Count + "}", id);
        }

        private class Connection
        {
            private readonly HttpResponse response;
            public readonly HttpContext Context;
            private readonly SemaphoreSlim writing = new SemaphoreSlim(1);
            private long sequence;

            public readonly string Tid;
            public readonly CancellationTokenSource Done = new CancellationTokenSource();
            public readonly ConcurrentDictionary<string, bool> Subscriptions = new ConcurrentDictionary<string, bool>();
            public readonly ConcurrentDictionary<string, bool> Exchanges = new ConcurrentDictionary<string, bool>();
            public volatile bool AlertsOn;
            public volatile string Token;

            public Connection(HttpContext context, string tid)
            {
                Context = context;
                response = context.Response;
                Tid = tid;
            }

            public List<string> L1Symbols()
            {
                return Subscriptions.Keys.Where(k => !k.EndsWith("|ORDERBOOK")).Select(k => k.Split('|')[0]).Distinct().ToList();
            }

            public Task SendJson(string json, int id)
            {
                return SendMessage('N', 'J', id, json);
            }

            public Task SendMarketdata(byte[] melletia)
            {
                return SendMessage('B', 'M', 0, Convert.ToBase64String(melletia));
            }

            private Task SendMessage(char encoding, char mimetype, int id, string payload)
            {
                return SendFrame("D|" + Interlocked.Increment(ref sequence) + "|" + Now() + "|" + id + "|" + encoding + "|" + mimetype + "|" + payload);
            }

            public async Task SendFrame(string content)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(content.Length + "|" + content);
                await writing.WaitAsync();
                try
                {
                    await response.Body.WriteAsync(bytes, 0, bytes.Length);
                    await response.Body.FlushAsync();
                }
                finally
                {
                    writing.Release();
                }
            }
        }
    }
}
