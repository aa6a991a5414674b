/*
 * Checks that each reader puts the bytes at each offset into the right property of its market-data
 * class. One test wraps hand-built records from Wire in a pipe-delimited text frame and decodes it
 * with PayloadDecoderImpl, built from the JSON and Melletia readers. The other test frames binary
 * payloads in a block and decodes them with QitchDecoder. Both check that ToString starts with the
 * message's short code and then compare the properties as one object array. Several properties are
 * not written in the bytes and come out computed, such as change, percentage change, mark and
 * intrinsic value, so those asserts also check the arithmetic.
 */
using System;
using System.Linq;
using SelmeRen.Streamer.Client;
using SelmeRen.Streamer.Client.Json;
using SelmeRen.Streamer.Client.Melletia;
using SelmeRen.Streamer.Client.Qitch;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Marketdata;
using SelmeRen.Streamer.SMessage;
using Xunit;

namespace SelmeRen.Tests
{
    /// <summary>Every market-data type the readers decode, with a distinct value at each offset its decoder names.</summary>
    public class DecoderTests
    {
        /// <summary>
        /// A timestamp. T + 1, T + 2 and T + 3 mark separate time fields.
        /// </summary>
        private const long T = 1700000000000;

        /// <summary>
        /// The frame is "D|1|" + T + "|0|B|M|" followed by the record in base64, so the raw record
        /// bytes travel as the last text field.
        /// </summary>
        private static T1 Text<T1>(Wire record, string code) where T1 : StreamMessage
        {
            SMessage container = new SMessage();
            container.Set(("D|1|" + T + "|0|B|M|" + Convert.ToBase64String(record.Bytes)).ToCharArray());
            StreamMessage message = new PayloadDecoderImpl(new StreamMessageJsonReader(), new StreamMessageMelletiaReader()).Decode(container);
            // ToString must begin with the code and ", ", which ties the decoded object to the
            // expected kind before the type check.
            Assert.StartsWith(code + ", ", message.ToString());
            return Assert.IsType<T1>(message);
        }

        private static T1 Binary<T1>(byte type, Wire payload, string code) where T1 : MarketdataMessage
        {
            // Each payload goes in as the only message of block 1, and exactly one message must
            // come out.
            StreamMessage message = Assert.Single(Wire.Decode(new QitchDecoder(4096), Wire.Block(1, Wire.Message(type, payload))));
            Assert.StartsWith(code + ", ", message.ToString());
            return Assert.IsType<T1>(message);
        }

        [Fact]
        public void MelletiaRecordsOfEveryTypeReachTheirMessages()
        {
            SymbolInfo info = Text<SymbolInfo>(new Wire(46, false).Byte(0, 100).Ascii(1, "AAPL", 26).Ascii(27, "NSD", 5).Byte(32, 1).Ascii(34, "USD", 3)
                .Byte(37, 2).Byte(38, 3).Byte(39, 'Y').Byte(40, 1).Byte(41, 0).Int(42, 100), "SI");
            // The expected values are boxed, so each literal carries its property's type, such as
            // (sbyte)2, the char 'Y', bool and int. Byte(40, 1) and Byte(41, 0) come back as Pqe
            // true and CaveatEmptor false.
            Assert.Equal(new object[] { "AAPL", "NSD", (InstrumentType)1, "USD", (sbyte)2, (sbyte)3, 'Y', true, false, 100 },
                new object[] { info.Symbol, info.Excode, info.InstrumentType, info.CurrencyId, info.HaltStatus, info.HaltIndicator, info.RegSHOStatus, info.Pqe, info.CaveatEmptor, info.BoardLotsize });

            // Price fields in these records take five bytes (the next field starts at 35), while
            // Long fields take eight.
            SymbolStatus status = Text<SymbolStatus>(new Wire(101, false).Byte(0, 101).Ascii(1, "AAPL", 26).Byte(27, 2).Byte(28, 3).Byte(29, 'N')
                .Price(30, 101.25).Long(35, T + 1).Long(43, T + 2).Ascii(51, "halted", 50), "SS");
            Assert.Equal(new object[] { "AAPL", (sbyte)2, (sbyte)3, 'N', 101.25, T + 1, T + 2, "halted" },
                new object[] { status.Symbol, status.HaltStatus, status.HaltIndicator, status.RegSHOStatus, status.ClosingCalculatedPrice, status.EffectiveTime, status.OpeningTime, status.Note });

            LastSale sale = Text<LastSale>(new Wire(60, false).Byte(0, 104).Long(1, T).Ascii(9, "AAPL", 26).Price(35, 101.5).Price(40, 100)
                .Long(45, 5000).Byte(53, '+').Ascii(54, "ARC", 5).Byte(59, '0'), "LS");
            // Only 101.5 and 100 are written. Change is 101.5 - 100 = 1.5, PercentageChange is 1.5
            // / 100 × 100 = 1.5, and the '+' byte at 53 gives Tick.UP.
            Assert.Equal(new object[] { "AAPL", T, 101.5, 1.5, 1.5f, 5000.0, Tick.UP, "ARC" },
                new object[] { sale.Symbol, sale.Timestamp, sale.Last, sale.Change, sale.PercentageChange, sale.AccumulatedVolume, sale.Tick, sale.LastTradeExcode });

            // The symbol and T passed to Wire.Melletia come back as Symbol and Timestamp, and the
            // record's own fields start at offset 30. Volume is written as a Long (400) but read
            // back as the double 400.0, while TradeValue stays a long.
            Interval interval = Text<Interval>(Wire.Melletia(15, 95, "AAPL", T).Price(30, 10.5).Price(35, 10).Price(40, 11).Price(45, 10.75)
                .Long(50, 400).Long(58, T + 1).Long(66, T + 2).Long(74, T + 3).Long(82, 4200).Byte(90, '0').Int(91, 60000), "I");
            Assert.Equal(new object[] { "AAPL", T, 10.5, 10.0, 11.0, 10.75, 400.0, T + 1, T + 2, T + 3, 4200L, 60000 },
                new object[] { interval.Symbol, interval.Timestamp, interval.Open, interval.Low, interval.High, interval.Last, interval.Volume, interval.StartTime, interval.OpenTime, interval.LastTime, interval.TradeValue, interval.PeriodMs });

            // Sizes are written as ints (300 and 400) and read back as doubles.
            MMQuote mm = Text<MMQuote>(Wire.Melletia(16, 71, "AAPL", T).Price(30, 10.1).Int(35, 300).Price(39, 10.2).Int(44, 400).Ascii(48, "GSCO", 4)
                .Byte(52, 'R').Price(53, 0.1).Price(58, 0.2).Int(63, 100).Byte(67, 'A').Byte(68, 'B').Byte(69, '0').Byte(70, '0'), "MMQ");
            Assert.Equal(new object[] { 10.1, 300.0, 10.2, 400.0, "GSCO", 'R', 0.1, 0.2, 100 },
                new object[] { mm.BidPrice, mm.BidSize, mm.AskPrice, mm.AskSize, mm.MarketMakerId, mm.Indicator, mm.BidChange, mm.AskChange, mm.SharesPerSizeUnit });

            // In this layout the block value 1.5 comes before the plain buy value 2.5. The binary
            // layout below reverses that, yet both tests assert the same expected array.
            NethousePosition nh = Text<NethousePosition>(Wire.Melletia(39, 102, "AAPL", T).Ascii(30, "GSCO", 4).Price(34, 1.5).Price(39, 2.5).Long(44, 30)
                .Price(52, 3.5).Long(57, 40).Long(65, 50).Price(73, 4.5).Long(78, 60).Int(86, 7).Int(90, 8).Int(94, 9).Int(98, 10), "NHP");
            Assert.Equal(new object[] { "GSCO", 1.5, 2.5, 30L, 3.5, 40L, 50L, 4.5, 60L, 7, 8, 9, 10 },
                new object[] { nh.MarketMakerId, nh.BuyBlockValue, nh.BuyValue, nh.BuyVolume, nh.SellValue, nh.SellVolume, nh.BuyBlockVolume, nh.SellBlockValue, nh.SellBlockVolume, nh.BuyTransactions, nh.SellTransactions, nh.BuyBlockTransactions, nh.SellBlockTransactions });

            DerivativeInfo derivative = Text<DerivativeInfo>(new Wire(59, false).Byte(0, 38).Ascii(1, "AAPL240119C", 12).Ascii(13, "AAPL", 12)
                .Long(25, T + 1).Long(33, 1234).Long(41, T + 2).Int(49, 100).Byte(53, 'C').Price(54, 0.01), "DI");
            // Symbol is the 12-byte field at offset 1, and RootSymbol is the 12-byte field at
            // offset 13.
            Assert.Equal(new object[] { "AAPL240119C", "AAPL", T + 1, 1234L, T + 2, 100, 'C', 0.01 },
                new object[] { derivative.Symbol, derivative.RootSymbol, derivative.Exiration, derivative.OpenInterest, derivative.Delivery, derivative.ContractSize, derivative.CallPutIndicator, derivative.MinTickSize });

            // The value 2 at offset 13 sets only AskNotExecutable. In the binary test the value 1
            // sets only BidNotExecutable.
            LimitUpLimitDown luld = Text<LimitUpLimitDown>(new Wire(32, false).Byte(0, 8).Ascii(1, "AAPL", 12).Byte(13, 2).Long(14, T).Price(22, 95).Price(27, 105), "LULD");
            Assert.Equal(new object[] { "AAPL", false, true, T, 95.0, 105.0 },
                new object[] { luld.Symbol, luld.BidNotExecutable, luld.AskNotExecutable, luld.EffectiveTime, luld.LowerLimit, luld.UpperLimit });

            // Five values are computed. Mark 5.5 is the mean of 5 (offset 147) and 6 (offset 155).
            // With byte 29 at 1, intrinsic is 104 (offset 95) minus 100 (offset 13) = 4, and
            // extrinsic is 5.5 - 4 = 1.5. Mark change is 5.5 minus the previous mark 5 at offset
            // 171 = 0.5.
            IVGreeks greeks = Text<IVGreeks>(new Wire(179, false).Byte(0, 43).Ascii(1, "AAPL240119C", 12).Double(13, 100).Byte(29, 1).Double(31, 0.2)
                .Double(39, 0.3).Double(47, 0.25).Double(55, 0.5).Double(63, 0.05).Double(71, 0.1).Double(79, 0.01).Double(87, -0.02).Double(95, 104)
                .Long(131, T).Double(139, 0.21).Double(147, 5).Double(155, 6).Double(171, 5), "IVG");
            Assert.Equal(new object[] { "AAPL240119C", T, 0.2, 0.3, 0.25, 0.5, 0.05, 0.1, 0.01, -0.02, 5.5, 4.0, 1.5, 5.0, 0.5 },
                new object[] { greeks.Symbol, greeks.LastCalculation, greeks.BidImpliedVolatility, greeks.AskImpliedVolatility, greeks.ImpliedVolatility, greeks.Delta, greeks.Gamma, greeks.Vega, greeks.Rho, greeks.Theta, greeks.Mark, greeks.IntrinsicValue, greeks.ExtrinsicValue, greeks.PreviousMark, greeks.MarkChange });
            // The change is 0.25 (offset 47) minus 0.21 (offset 139). Double subtraction is not
            // exact, so the result is compared to 10 decimal places.
            Assert.Equal(0.04, greeks.ImpliedVolatilityChange.Value, 10);
            // With byte 29 at 0 and the same 100, 104, 5 and 6, the intrinsic value is 0 and the
            // whole mark of 5.5 is extrinsic.
            IVGreeks put = Text<IVGreeks>(new Wire(179, false).Byte(0, 43).Ascii(1, "AAPL240119P", 12).Double(13, 100).Byte(29, 0).Double(95, 104)
                .Long(131, T).Double(147, 5).Double(155, 6), "IVG");
            Assert.Equal(new double?[] { 0, 5.5 }, new[] { put.IntrinsicValue, put.ExtrinsicValue });

            ImbalanceStatus imbalance = Text<ImbalanceStatus>(new Wire(55, false).Byte(0, 51).Ascii(1, "AAPL", 12).Byte(13, 1).Long(14, T).Price(22, 100)
                .Long(27, 5000).Byte(35, 'B').Price(41, 101).Price(46, 102).Int(51, 700), "IS");
            // The 'B' byte at offset 35 reads as OrderSide.BUYSIDE, and the type byte 1 at offset
            // 13 becomes ImbalanceType 1.
            Assert.Equal(new object[] { "AAPL", (ImbalanceType)1, T, 100.0, 5000L, OrderSide.BUYSIDE, 101.0, 102.0, 700, 1.0 },
                new object[] { imbalance.Symbol, imbalance.ImbalanceType, imbalance.Timestamp, imbalance.ReferencePrice, imbalance.Size, imbalance.Side, imbalance.NearIndicativePrice, imbalance.FarIndicativePrice, imbalance.PairedVolume, imbalance.PriceVariation });

            // OrderReference joins the 5-byte field at offset 1 ("NSD") with the 21-byte field at
            // offset 17 ("1001") into "NSD1001".
            BookDelete delete = Text<BookDelete>(new Wire(57, false).Byte(0, 4).Ascii(1, "NSD", 5).Ascii(6, "USD", 3).Long(9, T).Ascii(17, "1001", 21)
                .Byte(39, 'B').Byte(40, 1).Ascii(41, "NSDQ", 4).Ascii(45, "AAPL", 12), "BD");
            Assert.Equal(new object[] { "AAPL", T, "NSD1001" }, new object[] { delete.Symbol, delete.Timestamp, delete.OrderReference });

            PurgeBook purge = Text<PurgeBook>(new Wire(18, false).Byte(0, 18).Ascii(1, "NSD", 5).Ascii(6, "AAPL", 12), "PB");
            Assert.Equal("AAPL", purge.Symbol);

            OrderExecuted executed = Text<OrderExecuted>(new Wire(86, false).Byte(0, 125).Ascii(1, "AAPL", 26).Long(27, T).Int(35, 300).Int(39, 12)
                .Long(43, 9001).Price(51, 101.5).Int(56, 100).Ascii(60, "NSDQ", 4).Ascii(64, "1001", 21).Byte(85, 'S'), "OE");
            // AggressorSide keeps the raw 'S' as a char, and MatchID is a long.
            Assert.Equal(new object[] { "AAPL", T, 300, 12, 9001L, 101.5, 100, "NSDQ", "1001", 'S' },
                new object[] { executed.Symbol, executed.Timestamp, executed.Size, executed.SequenceNumber, executed.MatchID, executed.Price, executed.DisplaySize, executed.MarketMakerID, executed.OrderID, executed.AggressorSide });

            // Passing true to Wire.Melletia moves the first field from offset 30 to offset 44, and
            // the 17-character symbol comes back whole.
            Quote longQuote = Text<Quote>(Wire.Melletia(19, 68, "AAPL.CONSOLIDATED", T, true).Price(44, 189.5).Int(49, 300).Price(58, 189.55).Int(63, 200)
                .Byte(80, '0').Byte(81, '0'), "Q");
            Assert.Equal(new object[] { "AAPL.CONSOLIDATED", T, 189.5, 300.0, 189.55, 200.0 },
                new object[] { longQuote.Symbol, longQuote.Timestamp, longQuote.BidPrice, longQuote.BidSize, longQuote.AskPrice, longQuote.AskSize });
        }

        [Fact]
        public void QitchMessagesOfEveryTypeReachTheirMessages()
        {
            // Shorthand for new Wire(length, true), the form every binary payload here uses.
            Wire be(int length) { return new Wire(length, true); }

            // Every binary payload writes 5 as LocateCode, at offset 0, or at offset 8 when a
            // timestamp comes first.
            SymbolStatus status = Binary<SymbolStatus>(11, be(107).Int(0, 5).Byte(4, 2).Byte(5, 3).Byte(6, 'N').Dec8(7, 101.25).Long(15, T + 1).Long(23, T + 2)
                .Ascii(31, "halted", 50).Ascii(81, "AAPL", 26), "SS");
            Assert.Equal(new object[] { 5, (sbyte)2, (sbyte)3, 'N', 101.25, T + 1, T + 2, "halted", "AAPL" },
                new object[] { status.LocateCode, status.HaltStatus, status.HaltIndicator, status.RegSHOStatus, status.ClosingCalculatedPrice, status.EffectiveTime, status.OpeningTime, status.Note, status.Symbol });

            // Change and PercentageChange come out 1.5 as in the text test. The '-' byte gives
            // Tick.DOWN even though the change is positive, so the tick follows that byte and not
            // the prices.
            LastSale sale = Binary<LastSale>(13, be(50).Long(0, T).Int(8, 5).Dec8(12, 101.5).Dec8(20, 100).Byte(36, '-').Ascii(37, "ARC", 5).Dec8(42, 5000), "LS");
            Assert.Equal(new object[] { T, 5, 101.5, 1.5, 1.5f, 5000.0, Tick.DOWN, "ARC" },
                new object[] { sale.Timestamp, sale.LocateCode, sale.Last, sale.Change, sale.PercentageChange, sale.AccumulatedVolume, sale.Tick, sale.LastTradeExcode });

            // Volume is written with Dec8 here rather than with Long as in the text record, and
            // both read back as 400.0.
            Interval interval = Binary<Interval>(8, be(96).Long(0, T).Int(8, 5).Dec8(12, 10.5).Dec8(20, 10).Dec8(28, 11).Dec8(36, 10.75).Long(52, T + 1)
                .Long(60, T + 2).Long(68, T + 3).Long(76, 4200).Dec8(84, 400).Int(92, 60000), "I");
            Assert.Equal(new object[] { T, 5, 10.5, 10.0, 11.0, 10.75, 400.0, T + 1, T + 2, T + 3, 4200L, 60000 },
                new object[] { interval.Timestamp, interval.LocateCode, interval.Open, interval.Low, interval.High, interval.Last, interval.Volume, interval.StartTime, interval.OpenTime, interval.LastTime, interval.TradeValue, interval.PeriodMs });

            // The two sizes sit at offsets 61 and 69, after all the other fields, unlike the text
            // record where each size follows its price.
            MMQuote mm = Binary<MMQuote>(7, be(77).Long(0, T).Int(8, 5).Dec8(12, 10.1).Dec8(24, 10.2).Ascii(36, "GSCO", 4).Byte(40, 'R').Dec8(41, 0.1)
                .Dec8(49, 0.2).Int(57, 100).Dec8(61, 300).Dec8(69, 400), "MMQ");
            Assert.Equal(new object[] { 5, 10.1, 300.0, 10.2, 400.0, "GSCO", 'R', 0.1, 0.2, 100 },
                new object[] { mm.LocateCode, mm.BidPrice, mm.BidSize, mm.AskPrice, mm.AskSize, mm.MarketMakerId, mm.Indicator, mm.BidChange, mm.AskChange, mm.SharesPerSizeUnit });

            // Here the plain buy value 2.5 is at offset 16 and the block value 1.5 at offset 48.
            // The expected array matches the text test, so the mapping is checked in both orders.
            NethousePosition nh = Binary<NethousePosition>(9, be(96).Long(0, T).Int(8, 5).Ascii(12, "GSCO", 4).Dec8(16, 2.5).Long(24, 30).Dec8(32, 3.5)
                .Long(40, 40).Dec8(48, 1.5).Long(56, 50).Dec8(64, 4.5).Long(72, 60).Int(80, 7).Int(84, 8).Int(88, 9).Int(92, 10), "NHP");
            Assert.Equal(new object[] { "GSCO", 1.5, 2.5, 30L, 3.5, 40L, 50L, 4.5, 60L, 7, 8, 9, 10 },
                new object[] { nh.MarketMakerId, nh.BuyBlockValue, nh.BuyValue, nh.BuyVolume, nh.SellValue, nh.SellVolume, nh.BuyBlockVolume, nh.SellBlockValue, nh.SellBlockVolume, nh.BuyTransactions, nh.SellTransactions, nh.BuyBlockTransactions, nh.SellBlockTransactions });

            // The 26-byte field at offset 4 is RootSymbol. Delivery (T + 2 at offset 38) comes
            // before OpenInterest (1234 at offset 46), the reverse of the text record.
            DerivativeInfo derivative = Binary<DerivativeInfo>(12, be(67).Int(0, 5).Ascii(4, "AAPL", 26).Long(30, T + 1).Long(38, T + 2).Long(46, 1234)
                .Int(54, 100).Byte(58, 'P').Dec8(59, 0.01), "DI");
            Assert.Equal(new object[] { 5, "AAPL", T + 1, T + 2, 1234L, 100, 'P', 0.01 },
                new object[] { derivative.LocateCode, derivative.RootSymbol, derivative.Exiration, derivative.Delivery, derivative.OpenInterest, derivative.ContractSize, derivative.CallPutIndicator, derivative.MinTickSize });

            // The value 1 at offset 4 sets only BidNotExecutable, the reverse of the text record's
            // value 2.
            LimitUpLimitDown luld = Binary<LimitUpLimitDown>(14, be(29).Int(0, 5).Byte(4, 1).Long(5, T).Dec8(13, 95).Dec8(21, 105), "LULD");
            Assert.Equal(new object[] { 5, true, false, T, 95.0, 105.0 },
                new object[] { luld.LocateCode, luld.BidNotExecutable, luld.AskNotExecutable, luld.EffectiveTime, luld.LowerLimit, luld.UpperLimit });

            // Unlike the text record, every value is written directly, including
            // ImpliedVolatilityChange 0.04 at offset 52 and MarkChangePercent 10 at offset 124, so
            // these asserts check placement only.
            IVGreeks greeks = Binary<IVGreeks>(15, be(132).Int(0, 5).Dec8(4, 0.5).Dec8(12, 0.05).Dec8(20, 0.1).Dec8(28, 0.01).Dec8(36, -0.02).Dec8(44, 0.25)
                .Dec8(52, 0.04).Dec8(60, 0.2).Dec8(68, 0.3).Long(76, T).Dec8(84, 5.5).Dec8(92, 4).Dec8(100, 1.5).Dec8(108, 5).Dec8(116, 0.5).Dec8(124, 10), "IVG");
            Assert.Equal(new object[] { 5, 0.5, 0.05, 0.1, 0.01, -0.02, 0.25, 0.04, 0.2, 0.3, T, 5.5, 4.0, 1.5, 5.0, 0.5, 10.0 },
                new object[] { greeks.LocateCode, greeks.Delta, greeks.Gamma, greeks.Vega, greeks.Rho, greeks.Theta, greeks.ImpliedVolatility, greeks.ImpliedVolatilityChange, greeks.BidImpliedVolatility, greeks.AskImpliedVolatility, greeks.LastCalculation, greeks.Mark, greeks.IntrinsicValue, greeks.ExtrinsicValue, greeks.PreviousMark, greeks.MarkChange, greeks.MarkChangePercent });

            // 'S' at offset 29 gives SELLSIDE, PriceVariation is written at offset 50, and the
            // symbol is the last field, at offset 58.
            ImbalanceStatus imbalance = Binary<ImbalanceStatus>(16, be(84).Int(0, 5).Byte(4, 1).Long(5, T).Dec8(13, 100).Long(21, 5000).Byte(29, 'S')
                .Int(30, 700).Dec8(34, 101).Dec8(42, 102).Dec8(50, 1).Ascii(58, "AAPL", 26), "IS");
            Assert.Equal(new object[] { 5, (ImbalanceType)1, T, 100.0, 5000L, OrderSide.SELLSIDE, 700, 101.0, 102.0, 1.0, "AAPL" },
                new object[] { imbalance.LocateCode, imbalance.ImbalanceType, imbalance.Timestamp, imbalance.ReferencePrice, imbalance.Size, imbalance.Side, imbalance.PairedVolume, imbalance.NearIndicativePrice, imbalance.FarIndicativePrice, imbalance.PriceVariation, imbalance.Symbol });

            // The order reference arrives already joined, as one 43-byte field.
            BookDelete delete = Binary<BookDelete>(5, be(55).Long(0, T).Int(8, 5).Ascii(12, "NSD1001", 43), "BD");
            Assert.Equal(new object[] { T, 5, "NSD1001" }, new object[] { delete.Timestamp, delete.LocateCode, delete.OrderReference });

            // A 4-byte payload that holds only the LocateCode.
            PurgeBook purge = Binary<PurgeBook>(6, be(4).Int(0, 5), "PB");
            Assert.Equal(5, purge.LocateCode);
        }
    }
}
