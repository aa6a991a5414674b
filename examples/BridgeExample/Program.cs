/*
 * Logs in to a bridge streamer with print handlers, subscribes to each symbol given after the
 * first two arguments, runs the subscriptions and prints their result, then waits three seconds,
 * sends a keep-alive and logs out.
 */
using System;
using System.Threading;
using SelmeRenBridge;

namespace BridgeExample
{
    // Streams quotes and price data through the bridge: BridgeExample <host:port> <sid> <symbol>...
    public static class Program
    {
        public static void Main(string[] args)
        {
            SelmeRenStreamer streamer = new SelmeRenStreamer();
            // The first argument is the host:port and the second the sid; the lambdas print the
            // quote, price-data and error values passed to them.
            streamer.Login(args[0], args[1],
                q => Console.WriteLine("Quote {0} bid {1} x {2} ask {3} x {4}", q.symbol, q.bid, q.bidsize, q.ask, q.asksize),
                p => Console.WriteLine("PriceData {0} last {1} pre {2} post {3} size {4} time {5}", p.symbol, p.last, p.lastPre, p.lastPost, p.tradesize, p.tradetime),
                e => Console.WriteLine("Error: " + e));

            // Index 2 onward holds symbols, so with only two arguments no symbol is subscribed.
            for (int i = 2; i < args.Length; i++)
            {
                streamer.Subscribe(args[i]);
            }
            int result = streamer.ProcessSubscriptions();
            Console.WriteLine("ProcessSubscriptions: " + result);

            Thread.Sleep(3000);
            streamer.KeepAlive();
            streamer.Logout();
        }
    }
}
