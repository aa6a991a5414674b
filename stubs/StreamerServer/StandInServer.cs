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
        public int RefusedReopens = 0;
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
                Reply(c, 0, "{\"@T\":\"C6\",\"code\":" + code + ",\"reason\":\"" + reason + "\"}", 106, new Q().Int(code).Str(reason, 40)).Wait();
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
                Task answer = OnRequest(conn, body);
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
            conn.Binary = ctx.Request.Headers["X-Stream-Format"] == "application/qitch";
            await ctx.Response.StartAsync();
            if (conn.Binary)
            {
                await conn.Write(Encoding.ASCII.GetBytes(conn.Tid + "|"));
                await Task.Delay(100); // the tracking id is read alone
            }
            else
            {
                await conn.SendFrame(conn.Tid + "|");
            }

            if (conn.Token == null)
            {
                await ConnectResponse(conn, 401, "Unauthorized");
                return;
            }

            connections[conn.Tid] = conn;
            string previous = ctx.Request.Headers["X-Stream-Previous-Connection-Id"];
            Connection old;
            if (previous != null && Interlocked.Decrement(ref options.RefusedReopens) >= 0)
            {
                // A refused reopen: the stream stays open; the old connection waits for the next reopen.
                await (conn.Binary ? ConnectResponse(conn, 503, "Unavailable")
                    : conn.SendJson("{\"@T\":\"C29\",\"code\":503,\"reason\":\"Unavailable\"" + ConnectMembers() + "}", 0));
            }
            else if (previous != null && ended.TryRemove(previous, out old))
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
                if (conn.Binary)
                {
                    await ConnectResponse(conn, 200, "OK"); // the Qitch definitions hold no reconnect response
                }
                else
                {
                    await conn.SendJson("{\"@T\":\"C29\",\"code\":200,\"reason\":\"OK\"" + ConnectMembers() + ",\"entitlements\":["
                        + string.Join(",", conn.Subscriptions.Keys.Select(k => Entitlement(k.Split('|')[0], k.Split('|')[1])))
                        + "],\"exchangeEntitlements\":" + JsonSerializer.Serialize(conn.Exchanges.Keys) + "}", 0);
                }
            }
            else
            {
                await ConnectResponse(conn, 200, "OK");
            }
            CancellationToken done = CancellationTokenSource.CreateLinkedTokenSource(conn.Done.Token, ctx.RequestAborted).Token;
            try
            {
                await Task.WhenAll(
                    Every(HEARTBEAT_MS, done, () => Reply(conn, 0, "{\"@T\":\"C1\",\"timestamp\":" + Now() + "}", 101, new Q().Long(Now()))),
                    Every(options.DataIntervalMs, done, () => Send(conn, Subscribed(conn.Subscriptions.Keys.ToList())
                        .Concat(conn.Exchanges.Keys.SelectMany(ExchangeTrades)).Concat(conn.AlertsOn ? Alerts(conn) : new FeedRecord[0]))));
            }
            finally
            {
                End(conn);
            }
        }

        private Task ConnectResponse(Connection conn, int code, string reason)
        {
            return Reply(conn, 0, "{\"@T\":\"C5\",\"code\":" + code + ",\"reason\":\"" + reason + "\"" + ConnectMembers() + "}", 105,
                new Q().Int(code).Str(reason, 40).Int(0).Str("1", 8).Int(options.FlowControlCheckInterval).Str("s", 1).Int(0).Byte(0).Int(options.MaxEntitlementsPerSubscription));
        }

        /// <summary>Sends a control message: as JSON in text mode, as one Qitch message in binary mode.</summary>
        private static Task Reply(Connection conn, int id, string json, byte qitchType, Q qitch)
        {
            return conn.Binary ? conn.SendBlocks(new List<KeyValuePair<byte, byte[]>> { new KeyValuePair<byte, byte[]>(qitchType, qitch.Bytes()) }) : conn.SendJson(json, id);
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
            if (!conn.Binary)
            {
                foreach (FeedRecord r in records.ToList())
                {
                    await conn.SendMarketdata(feed.Melletia(r));
                }
                return;
            }
            // Binary: a SymbolInfo with the locate code before a symbol's first record, several messages a block.
            List<KeyValuePair<byte, byte[]>> messages = new List<KeyValuePair<byte, byte[]>>();
            foreach (FeedRecord r in records.ToList())
            {
                if (conn.SymbolInfoSent.TryAdd(r.Symbol, true))
                {
                    messages.Add(feed.Qitch(feed.Symbols[r.Symbol]));
                }
                messages.Add(feed.Qitch(r));
            }
            for (int i = 0; i < messages.Count; i += 4)
            {
                await conn.SendBlocks(messages.Skip(i).Take(4).ToList());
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

        private async Task OnRequest(Connection conn, byte[] body)
        {
            if (conn.Binary)
            {
                await OnBinaryRequest(conn, body);
                return;
            }
            string smessage = Encoding.UTF8.GetString(body);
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
                        await Alerts(conn, id, json.GetProperty("operation").GetString());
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

        // Qitch request: block header (8), message header (3: length, type), payload.
        private async Task OnBinaryRequest(Connection conn, byte[] body)
        {
            int p = 11;
            int id = (int)Big(body, p, 4);
            await Task.Delay(options.ResponseDelayMs);
            switch (body[10])
            {
                case 102:
                    int symbols = (int)Big(body, p + 30, 4);
                    int types = body[p + 34];
                    await Subscribe(conn, id, body[p + 4] == 'S',
                        Enumerable.Range(0, symbols).Select(i => Ascii(body, p + 35 + i * 26, 26)).ToList(),
                        Enumerable.Range(0, types).Select(i => TYPES[body[p + 35 + symbols * 26 + i]]).ToList());
                    break;
                case 108:
                    await Stats(conn, id);
                    break;
                case 114:
                    await Exchange(conn, id, body[p + 4] == 'S', Ascii(body, p + 29, 5));
                    break;
                case 117:
                    await Alerts(conn, id, Ascii(body, p + 4, 11));
                    break;
            }
        }

        private static readonly string[] TYPES = { null, "Quote_L1", "PriceData", "ORDERBOOK" };

        private static long Big(byte[] b, int offset, int width)
        {
            long v = 0;
            for (int i = 0; i < width; i++)
            {
                v = (v << 8) | b[offset + i];
            }
            return v;
        }

        private static string Ascii(byte[] b, int offset, int width)
        {
            return Encoding.ASCII.GetString(b, offset, width).TrimEnd(' ', '\0');
        }

        private static Q Entitlements(Q q, IEnumerable<string> keys)
        {
            foreach (string key in keys)
            {
                q.Str(key.Split('|')[0], 26).Byte(Array.IndexOf(TYPES, key.Split('|')[1])).Byte(1);
            }
            return q;
        }

        private async Task Alerts(Connection conn, int id, string operation)
        {
            conn.AlertsOn = operation != "unsubscribe";
            await Reply(conn, id, "{\"@T\":\"C20\",\"code\":200,\"reason\":\"OK\",\"requestId\":" + id + ",\"operation\":\"" + operation + "\"}",
                118, new Q().Int(200).Str("OK", 40).Int(id).Str(operation, 12));
        }

        private async Task Subscribe(Connection conn, int id, bool subscribe, List<string> symbols, List<string> types)
        {
            List<string> invalid = new List<string>();
            List<string> rejected = new List<string>();
            List<string> added = new List<string>();
            StringBuilder entitlements = new StringBuilder();
            List<string> keys = new List<string>();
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
                    keys.Add(key);
                }
            }

            if (subscribe)
            {
                Q q = Entitlements(new Q().Int(200).Str("OK", 40).Int(id).Int(keys.Count).Int(rejected.Count).Int(invalid.Count), keys);
                rejected.Concat(invalid).ToList().ForEach(symbol => q.Str(symbol, 26));
                await Reply(conn, id, "{\"@T\":\"C3\",\"code\":200,\"reason\":\"OK\",\"requestId\":" + id + ",\"entitlements\":[" + entitlements
                    + "],\"invalidSymbols\":" + JsonSerializer.Serialize(invalid) + ",\"rejectedSymbols\":" + JsonSerializer.Serialize(rejected) + "}", 103, q);
                await Send(conn, Subscribed(added));
                await Reply(conn, 0, "{\"@T\":\"C9\",\"requestId\":" + id + ",\"timestamp\":" + Now() + "}", 110, new Q().Long(Now()).Int(id));
            }
            else
            {
                await Reply(conn, id, "{\"@T\":\"C4\",\"code\":200,\"reason\":\"OK\",\"requestId\":" + id + ",\"unsubscribed\":[" + entitlements + "]}",
                    104, Entitlements(new Q().Int(200).Str("OK", 40).Int(id).Int(keys.Count), keys));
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
            await Reply(conn, id, "{\"@T\":\"" + (subscribe ? "C15" : "C16") + "\",\"code\":200,\"reason\":\"OK\",\"requestId\":" + id + "}",
                (byte)(subscribe ? 115 : 116), new Q().Int(200).Str("OK", 40).Int(id));
            if (subscribe)
            {
                await Send(conn, ExchangeTrades(exchange));
            }
        }

        private async Task Stats(Connection conn, int id)
        {
            int l1 = conn.L1Symbols().Count;
            int l2 = conn.Subscriptions.Keys.Where(k => k.EndsWith("|ORDERBOOK")).Count();
            int available = options.MaxConnections - connections.Count;
            await Reply(conn, id, "{\"@T\":\"C13\",\"code\":200,\"reason\":\"OK\",\"requestId\":" + id
                + ",\"numberOfSubscribedSymbolsL1\":" + l1 + ",\"numberOfAvailableSymbolsL1\":" + (options.SymbolLimit - l1)
                + ",\"numberOfSubscribedSymbolsL2\":" + l2 + ",\"numberOfAvailableSymbolsL2\":" + (options.SymbolLimit - l2)
                + ",\"numberOfOpenedConnections\":" + connections.Count + ",\"numberOfAvailableConnections\":" + (options.MaxConnections - connections.Count)
                + ",\"numberOfSubscribedExchanges\":" + conn.Exchanges.Count + "}",
                109, new Q().Int(200).Str("OK", 40).Int(id).Int(l1).Int(options.SymbolLimit - l1).Int(l2).Int(options.SymbolLimit - l2).Int(connections.Count).Int(available));
        }

        /// <summary>Builds a Qitch payload field by field (big-endian, strings space-padded).</summary>
        private class Q
        {
            private readonly List<byte> bytes = new List<byte>();

            public Q Int(long v) { return Put(v, 4); }
            public Q Long(long v) { return Put(v, 8); }
            public Q Byte(int v) { return Put(v, 1); }
            public Q Str(string v, int width) { bytes.AddRange(Encoding.ASCII.GetBytes(v.PadRight(width).Substring(0, width))); return this; }
            public byte[] Bytes() { return bytes.ToArray(); }

            private Q Put(long v, int width)
            {
                byte[] b = new byte[width];
                Feed.PutBig(b, 0, v, width);
                bytes.AddRange(b);
                return this;
            }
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
            public bool Binary;
            public readonly ConcurrentDictionary<string, bool> SymbolInfoSent = new ConcurrentDictionary<string, bool>();
            private long blocks;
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

            public Task SendFrame(string content)
            {
                return Write(Encoding.UTF8.GetBytes(content.Length + "|" + content));
            }

            /// <summary>One Qitch block of the messages; every other block goes out in two writes, as a network may split it.</summary>
            public Task SendBlocks(List<KeyValuePair<byte, byte[]>> messages)
            {
                long number = Interlocked.Increment(ref blocks);
                byte[] block = new byte[8 + messages.Sum(m => 3 + m.Value.Length)];
                Feed.PutBig(block, 0, block.Length - 8, 2);
                block[2] = (byte)messages.Count;
                Feed.PutBig(block, 4, number, 4);
                int p = 8;
                foreach (KeyValuePair<byte, byte[]> m in messages)
                {
                    Feed.PutBig(block, p, m.Value.Length, 2);
                    block[p + 2] = m.Key;
                    m.Value.CopyTo(block, p + 3);
                    p += 3 + m.Value.Length;
                }
                return Write(block, number % 2 == 0 ? block.Length / 2 : block.Length);
            }

            public async Task Write(byte[] bytes, int split = -1)
            {
                await writing.WaitAsync();
                try
                {
                    int first = split < 0 ? bytes.Length : split;
                    await response.Body.WriteAsync(bytes, 0, first);
                    await response.Body.FlushAsync();
                    if (first < bytes.Length)
                    {
                        await response.Body.WriteAsync(bytes, first, bytes.Length - first);
                        await response.Body.FlushAsync();
                    }
                }
                finally
                {
                    writing.Release();
                }
            }
        }
    }
}
