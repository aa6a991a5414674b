/*
 * Opens a market-data stream with a sid, subscribes the given symbols to level-1 quotes and price
 * data, prints what was accepted, waits, prints session stats, then unsubscribes and closes.
 */
using System;
using System.Linq;
using System.Threading;
using SelmeRen.Streamer.Client;
using SelmeRen.Streamer.Client.Auth;
using SelmeRen.Streamer.Message.Control;

namespace StreamerExample
{
    // Streams quotes and price data: StreamerExample <stream url> <sid> [application/qitch] <symbol>...
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = args[0];
            string sid = args[1];
            // A slash marks the third argument as a format, e.g. "application/qitch" gives true
            // and symbols from index 3; otherwise it is already the first symbol and symbols start
            // at index 2.
            bool binary = args[2].Contains("/");
            string[] symbols = args.Skip(binary ? 3 : 2).ToArray();

            // A format is set on the config only in the binary case.
            MarketdataStream stream = StreamerAPI.Create(binary ? new StreamConfig().Format(args[2]) : new StreamConfig());
            // Handlers are assigned before Open so output starts with the connection.
            stream.OnMessage = message => Console.WriteLine(message);
            stream.OnError = error => Console.WriteLine("Error: " + error.Message);
            stream.Open(url, new SidCredentials(sid));

            // The same type array is used to unsubscribe, so both calls cover the same pairs.
            MarketdataType[] types = { MarketdataType.Quote_L1, MarketdataType.PriceData };
            SubscribeResponse subscribed = stream.Subscribe(symbols, types);
            // The response is printed as accepted symbol, type and entitlement, followed by
            // invalid and rejected symbols.
            Console.WriteLine("Subscribed: " + string.Join(", ", subscribed.Subscribed.Select(e => e.Symbol + " " + e.Marketdatatype + " " + e.Entitlement))
                + "; invalid: " + string.Join(", ", subscribed.InvalidSymbols) + "; rejected: " + string.Join(", ", subscribed.RejectedSymbols));

            Thread.Sleep(3000);

            StatsResponse stats = stream.GetSessionStats();
            Console.WriteLine("Stats: L1 subscribed {0}, available {1}; connections {2}",
                stats.NumberOfSubscribedSymbolsL1, stats.NumberOfAvailableSymbolsL1, stats.NumberOfOpenedConnections);

            stream.Unsubscribe(symbols, types);
            stream.Close();
        }
    }
}
