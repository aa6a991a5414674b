// Stand-in for SelmeRen's streaming server (see README): the market data it serves, read from a feed file,
// and the Melletia records it writes for them. Not the real service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace StreamerServer
{
    /// <summary>One line of the feed file: a symbol, a message kind and its Property=value pairs.</summary>
    public class FeedRecord
    {
        public string Symbol;
        public string Kind;
        public Dictionary<string, string> Values = new Dictionary<string, string>();

        public string Get(string name)
        {
            string v;
            return Values.TryGetValue(name, out v) ? v : null;
        }
    }

    public class Feed
    {
        // Melletia layouts: name:type offset[/type offset or width], as the client's decoders read them.
        // P price, I int size + type char, J long size + type char, L long, N int, C char, B signed byte,
        // S fixed-width string, D double.
        private static readonly Dictionary<string, Layout> MELLETIA = new Dictionary<string, Layout>
        {
            { "Quote", new Layout(19, 68, "BidPrice:P30 BidSize:I35/67 BidExcode:S39/5 AskPrice:P44 AskSize:I49/66 AskExcode:S53/5 Indicator:C58 TickIndicator:C59 SharesPerSizeUnit:N60 BidCondition:C64 AskCondition:C65") },
            { "BookOrder", new Layout(6, 82, "MarketMakerId:S30/4 OrderId:S34/21 OrderSide:C55 Price:P56 Size:N61 IsDisplay:B65 LastUpdate:L66 Flags:N74 OrderChangeType:C78") },
            { "Trade", new Layout(24, 89, "Price:P30 Size:I35/86 Indicator:C39 Tick:C40 AccumulatedVolume:J41/87 SequenceNumber:N49 Flags:N53 BuyerId:S57/4 SellerId:S61/4 RangeIndicator:C66 MatchId:L67 Vwap:P75 OrderExecutions:B88") },
            { "Alert", new Layout(102, 46, "AlertId:L30 TriggerValue:D38") },
            { "PriceData", new Layout(37, 168, "Last:P30 PreviousClose:P35 Open:P40 High:P45 Low:P50 AccumulatedVolume:J55/163 LastTradeTime:L63 Tick:C71 LastTradeSize:I72/167 VwapTradeValue:P76 Close:P81 TradeCount:L86 PreMarketLast:P94 PreMarketTradeTime:L99 PreMarketVolume:J107/164 PostMarketLast:P115 PostMarketLastTradeTime:L120 PostMarketVolume:J128/165 AccumulatedPrice:P136 HaltIndicator:C141 HaltStatus:B142 RegSHOStatus:C143 VwapVolume:J144/166 AccumulatedTradeValue:P152 Flags:B157 LastTradeExcode:S158/5") },
        };

        // Qitch layouts: T timestamp, K locate code, D Dec8, I int, L long, C char, B byte, S string (offset/width).
        private static readonly Dictionary<string, Layout> QITCH = new Dictionary<string, Layout>
        {
            { "SymbolInfo", new Layout(10, 48, "Symbol:S0/26 LocateCode:K26 Excode:S30/5 InstrumentType:B35 CurrencyId:S36/3 HaltStatus:B39 HaltIndicator:B40 RegSHOStatus:C41 Pqe:B42 CaveatEmptor:B43 BoardLotsize:I44") },
            { "Quote", new Layout(1, 69, "Timestamp:T0 LocateCode:K8 AskCondition:C12 AskExcode:S13/5 AskPrice:D18 BidCondition:C30 BidExcode:S31/5 BidPrice:D36 Indicator:C48 SharesPerSizeUnit:I49 AskSize:D53 BidSize:D61") },
            { "PriceData", new Layout(2, 226, "Timestamp:T0 LocateCode:K8 Last:D12 PreviousClose:D20 Open:D28 High:D36 Low:D44 LastTradeTime:T60 Tick:C68 Close:D73 TradeCount:L81 AccumulatedTradeValue:D89 Flags:B97 Vwap:D98 Twap:D106 PreMarketTradeTime:T114 PreMarketLast:D122 PreMarketChange:D138 PostMarketLastTradeTime:T146 PostMarketLast:D154 PostMarketChange:D170 LastTradeExcode:S178/5 AccumulatedVolume:D183 PreMarketVolume:D191 PostMarketVolume:D199 LastTradeSize:D207 CurrencyId:S215/3 VwapVolume:D218") },
            { "BookOrder", new Layout(4, 98, "Timestamp:T0 LocateCode:K8 MarketMakerId:S12/4 OrderId:L16 OrderSide:C24 Price:D25 Size:I33 LastUpdate:T37 Flags:I45 OrderChangeType:C49 OrderReference:S50/43 Excode:S93/5") },
            { "Trade", new Layout(3, 88, "Timestamp:T0 LocateCode:K8 Price:D12 Indicator:C24 Tick:C25 SequenceNumber:I34 Flags:I38 BuyerId:S42/4 SellerId:S46/4 RangeIndicator:C50 MatchId:L51 Vwap:D59 Excode:S67/5 Size:D72 AccumulatedVolume:D80") },
            { "Alert", new Layout(17, 51, "Symbol:S0/26 Timestamp:T26 InstrumentType:B34 AlertId:L35 TriggerValue:D43") },
        };

        public readonly List<FeedRecord> Records = new List<FeedRecord>();
        public readonly Dictionary<string, FeedRecord> Symbols = new Dictionary<string, FeedRecord>();

        public Feed(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2 || parts[0].StartsWith("#"))
                {
                    continue;
                }
                FeedRecord r = new FeedRecord { Symbol = parts[0], Kind = parts[1] };
                foreach (string pair in parts.Skip(2))
                {
                    int eq = pair.IndexOf('=');
                    r.Values[pair.Substring(0, eq)] = pair.Substring(eq + 1);
                }
                if (r.Kind == "SymbolInfo")
                {
                    Symbols[r.Symbol] = r;
                }
                Records.Add(r);
            }
        }

        public IEnumerable<FeedRecord> Of(string symbol, string kind)
        {
            return Records.Where(r => r.Symbol == symbol && r.Kind == kind);
        }

        /// <summary>The record as one Melletia message (short symbol form).</summary>
        public byte[] Melletia(FeedRecord r)
        {
            Layout layout = MELLETIA[r.Kind];
            FeedRecord info = Symbols[r.Symbol];
            byte[] b = new byte[layout.Length];
            b[0] = layout.TypeId;
            PutString(b, 1, 5, info.Get("Excode"));
            PutString(b, 6, 3, info.Get("CurrencyId"));
            PutLong(b, 9, Num(r.Get("Timestamp")));
            PutString(b, 17, 12, r.Symbol);
            b[29] = (byte)(sbyte)Num(info.Get("InstrumentType") ?? "0");
            foreach (Field f in layout.Fields)
            {
                string v = r.Get(f.Name);
                switch (f.Type)
                {
                    case 'P':
                        if (v == null) { b[f.Offset] = (byte)' '; } else { b[f.Offset] = (byte)'D'; PutInt(b, f.Offset + 1, (int)Math.Round(Dec(v) * 10000)); }
                        break;
                    case 'I':
                        b[f.Extra] = v == null ? (byte)0 : (byte)'0';
                        PutInt(b, f.Offset, v == null ? 0 : (int)Num(v));
                        break;
                    case 'J':
                        b[f.Extra] = v == null ? (byte)0 : (byte)'0';
                        PutLong(b, f.Offset, v == null ? 0 : Num(v));
                        break;
                    case 'L':
                        PutLong(b, f.Offset, v == null ? long.MinValue : Num(v));
                        break;
                    case 'N':
                        PutInt(b, f.Offset, v == null ? int.MinValue : (int)Num(v));
                        break;
                    case 'C':
                        b[f.Offset] = v == null ? (byte)0xFF : (byte)v[0];
                        break;
                    case 'B':
                        b[f.Offset] = v == null ? (byte)0 : (byte)(sbyte)Num(v);
                        break;
                    case 'S':
                        PutString(b, f.Offset, f.Extra, v);
                        break;
                    case 'D':
                        BitConverter.GetBytes(v == null ? double.NaN : Dec(v)).CopyTo(b, f.Offset);
                        break;
                }
            }
            return b;
        }

        /// <summary>The symbol's locate code in binary mode: its place among the feed's symbols.</summary>
        public int LocateCode(string symbol)
        {
            return Symbols.Keys.ToList().IndexOf(symbol) + 1;
        }

        /// <summary>The record as one Qitch message: its type id and payload (big-endian).</summary>
        public KeyValuePair<byte, byte[]> Qitch(FeedRecord r)
        {
            Layout layout = QITCH[r.Kind];
            FeedRecord info = Symbols[r.Symbol];
            byte[] b = new byte[layout.Length];
            foreach (Field f in layout.Fields)
            {
                string v = f.Name == "Symbol" ? r.Symbol : f.Name == "LocateCode" ? LocateCode(r.Symbol).ToString() : r.Get(f.Name) ?? info.Get(f.Name);
                switch (f.Type)
                {
                    case 'T': PutBig(b, f.Offset, v == null ? long.MinValue : Num(v), 8); break;
                    case 'K': case 'I': PutBig(b, f.Offset, v == null ? 0 : Num(v), 4); break;
                    case 'L': PutBig(b, f.Offset, v == null ? -1 : Num(v), 8); break;
                    case 'D': PutBig(b, f.Offset, v == null ? 0 : (long)Math.Round(Dec(v) * 100000000), 8); break;
                    case 'C': b[f.Offset] = v == null ? (byte)0 : (byte)v[0]; break;
                    case 'B': b[f.Offset] = v == null ? (byte)0 : (byte)(sbyte)Num(v); break;
                    case 'S': Encoding.ASCII.GetBytes((v ?? "").PadRight(f.Extra)).AsSpan(0, f.Extra).CopyTo(b.AsSpan(f.Offset)); break;
                }
            }
            return new KeyValuePair<byte, byte[]>(layout.TypeId, b);
        }

        public static void PutBig(byte[] b, int offset, long v, int width)
        {
            for (int i = 0; i < width; i++)
            {
                b[offset + i] = (byte)(v >> (8 * (width - 1 - i)));
            }
        }

        public static long Num(string v)
        {
            return long.Parse(v, CultureInfo.InvariantCulture);
        }

        public static double Dec(string v)
        {
            return double.Parse(v, CultureInfo.InvariantCulture);
        }

        private static void PutString(byte[] b, int offset, int width, string v)
        {
            if (v == null)
            {
                b[offset] = 0xFF;
                return;
            }
            byte[] s = Encoding.ASCII.GetBytes(v.PadRight(width));
            Array.Copy(s, 0, b, offset, width);
        }

        private static void PutInt(byte[] b, int offset, int v)
        {
            BitConverter.GetBytes(v).CopyTo(b, offset);
        }

        private static void PutLong(byte[] b, int offset, long v)
        {
            BitConverter.GetBytes(v).CopyTo(b, offset);
        }

        private class Field
        {
            public string Name;
            public char Type;
            public int Offset;
            public int Extra;
        }

        private class Layout
        {
            public readonly byte TypeId;
            public readonly int Length;
            public readonly List<Field> Fields = new List<Field>();

            public Layout(byte typeId, int length, string spec)
            {
                TypeId = typeId;
                Length = length;
                foreach (string item in spec.Split(' '))
                {
                    string[] nameRest = item.Split(':');
                    string[] nums = nameRest[1].Substring(1).Split('/');
                    Fields.Add(new Field
                    {
                        Name = nameRest[0],
                        Type = nameRest[1][0],
                        Offset = int.Parse(nums[0]),
                        Extra = nums.Length > 1 ? int.Parse(nums[1]) : 0
                    });
                }
            }
        }
    }
}
