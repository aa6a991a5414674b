/*
 * Turns raw binary market-data frames into typed message objects. Read first runs the generic
 * decoder over a frame only to get its type code, resets it, and looks that code up in a table
 * built in the constructor. The matching Read* method then decodes the same bytes with its own
 * decoder and copies the fields, some converted or derived, into a new message object. Each
 * decoder lives in a field and is reused for every frame of its type, bound to the frame by Set
 * before its properties are read. A frame with no readable type, or with a type missing from the
 * table, gives null.
 */
using System;
using System.Collections.Generic;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Marketdata;
using SelmeRen.Streamer.Melletia;
using SelmeRen.Streamer.Client.Util;

namespace SelmeRen.Streamer.Client.Melletia
{
    class StreamMessageMelletiaReader
    {
        /// <summary>
        /// Signature shared by every entry in the dispatch table: a raw frame in, a decoded message
        /// out. Each Read* method returns a specific message type, which the delegate accepts
        /// because that return type converts to StreamMessage.
        /// </summary>
        private delegate StreamMessage ReadMessage(byte[] bytes);

        /// <summary>
        /// Used only by Read to pull the type code out of a frame; Read clears it straight after,
        /// before any return.
        /// </summary>
        private readonly GenericDataMessageDecoder generic;
        /// <summary>
        /// Dispatch table from frame type code to the Read* method that decodes it; filled once in
        /// the constructor and only looked up afterwards.
        /// </summary>
        private readonly Dictionary<int, ReadMessage> readers;

        /// <summary>
        /// One decoder per message type, created with the reader and reused for every frame of that
        /// type rather than allocated per frame; each Read* method binds it to the frame with Set
        /// before reading any property.
        /// </summary>
        private readonly SymbolInfoDecoder symbolinfo = new SymbolInfoDecoder();
        private readonly SymbolStatusDecoder symbolstatus = new SymbolStatusDecoder();
        private readonly QuoteDecoder quote = new QuoteDecoder();
        private readonly PriceDataDecoder pricedata = new PriceDataDecoder();
        private readonly LastSaleDecoder lastSale = new LastSaleDecoder();
        private readonly TradeDecoder trade = new TradeDecoder();
        private readonly IntervalDecoder interval = new IntervalDecoder();
        private readonly NethousePositionDecoder nhposition = new NethousePositionDecoder();
        private readonly MMQuoteDecoder mmquote = new MMQuoteDecoder();
        private readonly BookOrderDecoder bookorder = new BookOrderDecoder();
        private readonly BookDeleteDecoder bookdelete = new BookDeleteDecoder();
        private readonly PurgeBookDecoder purgebook = new PurgeBookDecoder();
        private readonly DerivativeInfoDecoder derivativeinfo = new DerivativeInfoDecoder();
        private readonly LimitUpLimitDownDecoder limitUpLimitDown = new LimitUpLimitDownDecoder();
        private readonly IVGreeksDecoder ivGreeks = new IVGreeksDecoder();
        private readonly ImbalanceStatusDecoder imbalanceStatus = new ImbalanceStatusDecoder();
        private readonly AlertDecoder alert = new AlertDecoder();
        private readonly OrderExecutedDecoder orderExecuted = new OrderExecutedDecoder();

        public StreamMessageMelletiaReader()
        {
            generic = new GenericDataMessageDecoder();
            readers = new Dictionary<int, ReadMessage>();
            // Each code maps to one reader, and assigning a code twice keeps only the later entry.
            // A code left out makes Read return null for that frame, so a new message type needs
            // both a Read* method and an entry here.
            readers[100] = new ReadMessage(ReadSymbolInfo);
            readers[101] = new ReadMessage(ReadSymbolStatus);
            readers[19] = new ReadMessage(ReadQuote);
            readers[37] = new ReadMessage(ReadPriceData);
            readers[24] = new ReadMessage(ReadTrade);
            readers[15] = new ReadMessage(ReadInterval);
            readers[39] = new ReadMessage(ReadNethousePosition);
            readers[16] = new ReadMessage(ReadMMQuote);
            readers[6] = new ReadMessage(ReadBookOrder);
            readers[4] = new ReadMessage(ReadBookDelete);
            readers[18] = new ReadMessage(ReadPurgeBook);
            readers[38] = new ReadMessage(ReadDerivativeInfo);
            readers[104] = new ReadMessage(ReadLastSale);
            readers[8] = new ReadMessage(ReadLimitUpLimitDown);
            readers[43] = new ReadMessage(ReadIVGreeks);
            readers[51] = new ReadMessage(ReadImbalanceStatus);
            readers[102] = new ReadMessage(ReadAlert);
            readers[125] = new ReadMessage(ReadOrderExecuted);
        }

        public StreamMessage Read(byte[] bytes)
        {
            // Set binds the frame and Type reads its code as a nullable int; Clear runs before the
            // branch, so the generic decoder is reset whichever way the frame is handled.
            int? type = generic.Set(bytes).Type;
            generic.Clear();
            // A frame whose type cannot be read and a frame whose type has no reader both give
            // null, so callers cannot tell the two apart and must handle null.
            if (!type.HasValue)
            {
                return null;
            }
            else
            {
                ReadMessage reader;
                // TryGetValue avoids an exception for unknown codes; for example a frame of type
                // 19 goes to ReadQuote, while a code with no entry falls to the else branch.
                if (readers.TryGetValue(type.Value, out reader))
                {
                    return reader(bytes);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Maps a nullable signed byte to the enum by its numeric value, and null stays null. The
        /// cast does not check that the value is a declared InstrumentType member, so an unknown
        /// code comes through as an undeclared enum value rather than failing.
        /// </summary>
        private static InstrumentType? ToInstrumentType(sbyte? b)
        {
            return b != null ? (InstrumentType?)(InstrumentType)((int)b) : null;
        }

        private SymbolInfo ReadSymbolInfo(byte[] bytes)
        {
            // Set must come first, since every property read below is taken from the frame bound
            // here; Clear at the end resets the shared decoder for the next symbol-info frame.
            symbolinfo.Set(bytes);
            SymbolInfo message = new SymbolInfo();
            message.Symbol = symbolinfo.Symbol;
            message.Excode = symbolinfo.Excode;
            // Only the instrument type is converted, from its raw signed byte; currency, halt,
            // RegSHO and lot-size fields pass through unchanged.
            message.InstrumentType = ToInstrumentType(symbolinfo.InstrumentType);
            message.CurrencyId = symbolinfo.Currency;
            message.HaltStatus = symbolinfo.HaltStatus;
            message.HaltIndicator = symbolinfo.HaltIndicator;
            message.RegSHOStatus = symbolinfo.RegShoStatus;
            message.Pqe = symbolinfo.Pqe;
            message.CaveatEmptor = symbolinfo.CaveatEmptor;
            message.BoardLotsize = symbolinfo.BoardLotSize;

            symbolinfo.Clear();
            return message;
        }

        private SymbolStatus ReadSymbolStatus(byte[] bytes)
        {
            symbolstatus.Set(bytes);
            SymbolStatus message = new SymbolStatus();
            message.Symbol = symbolstatus.Symbol;
            message.HaltStatus = symbolstatus.HaltStatus;
            message.HaltIndicator = symbolstatus.HaltIndicator;
            message.RegSHOStatus = symbolstatus.RegShoStatus;
            message.ClosingCalculatedPrice = symbolstatus.CalculatedClosingPrice;
            message.EffectiveTime = symbolstatus.EffectiveTime;
            message.OpeningTime = symbolstatus.OpeningTime;
            message.Note = symbolstatus.Note;

            symbolstatus.Clear();
            return message;
        }

        private Quote ReadQuote(byte[] bytes)
        {
            quote.Set(bytes);
            Quote message = new Quote();
            // Symbol and timestamp are read from the decoder's SymbolKey part rather than from the
            // decoder itself; the bid and ask fields below are copied without conversion.
            message.Symbol = quote.SymbolKey.Symbol;
            message.Timestamp = quote.SymbolKey.Timestamp;
            message.AskCondition = quote.AskCondition;
            message.AskExcode = quote.AskExcode;
            message.AskPrice = quote.AskPrice;
            message.AskSize = quote.AskSize;
            message.BidCondition = quote.BidCondition;
            message.BidExcode = quote.BidExcode;
            message.BidPrice = quote.BidPrice;
            message.BidSize = quote.BidSize;
            message.Indicator = quote.Indicator;
            message.SharesPerSizeUnit = quote.SharesPerSizeUnit;
            quote.Clear();
            return message;
        }

        private PriceData ReadPriceData(byte[] bytes)
        {
            pricedata.Set(bytes);
            PriceData message = new PriceData();
            message.Symbol = pricedata.SymbolKey.Symbol;
            message.Timestamp = pricedata.SymbolKey.Timestamp;
            message.AccumulatedPrice = pricedata.AccumulatedPrice;
            message.AccumulatedTradeValue = pricedata.AccumulatedTradeValue;
            message.AccumulatedVolume = pricedata.AccumulatedVolume;
            // Change, PercentageChange, Twap, Vwap and the pre- and post-market change values are
            // method calls, so the decoder derives them from the bound frame and they have to run
            // before Clear below.
            message.Change = pricedata.Change();
            message.Close = pricedata.Close;
            message.High = pricedata.High;
            message.Last = pricedata.Last;
            message.LastTradeSize = pricedata.LastTradeSize;
            message.LastTradeTime = pricedata.LastTradeTime;
            message.Low = pricedata.Low;
            message.Open = pricedata.Open;
            message.PercentageChange = pricedata.PercentageChange();
            message.PreviousClose = pricedata.PrevClose;
            // The wire tick value is mapped to the message's tick type through the shared
            // translator rather than cast directly.
            message.Tick = MarketdataEnumValuesTranslator.ToTick(pricedata.Tick);
            // The trade count is filled from the decoder's TicVolume field.
            message.TradeCount = pricedata.TicVolume;
            message.Twap = pricedata.Twap();
            message.Vwap = pricedata.Vwap();
            message.VwapVolume = pricedata.VwapVolume;
            // Both annual flags are tested against the same Flags value, each by its own helper on
            // the decoder's FLAGS, so one field can set either, both or neither.
            message.IsAnnualHigh = PriceDataDecoder.FLAGS.IsAnnualHigh(pricedata.Flags);
            message.IsAnnualLow = PriceDataDecoder.FLAGS.IsAnnualLow(pricedata.Flags);
            message.PreMarketTradeTime = pricedata.PreLastTime;
            message.PreMarketLast = pricedata.PreLast;
            message.PreMarketVolume = pricedata.PreVolume;
            message.PreMarketChange = pricedata.PreMarketChange();
            message.PreMarketPercentChange = pricedata.PreMarketPercentageChange();
            message.PostMarketLastTradeTime = pricedata.PostLastTime;
            message.PostMarketLast = pricedata.PostLast;
            message.PostMarketVolume = pricedata.PostVolume;
            message.PostMarketChange = pricedata.PostMarketChange();
            message.PostMarketPercentChange = pricedata.PostMarketPercentageChange();
            message.LastTradeExcode = pricedata.LastTradeExcode;
            message.CurrencyID = pricedata.CurrencyID;
            
            // Clear comes only after every derived value above has been taken from the bound
            // frame.
            pricedata.Clear();
            return message;
        }

        private LastSale ReadLastSale(byte[] bytes)
        {
            lastSale.Set(bytes);
            LastSale message = new LastSale();
            message.Symbol = lastSale.Symbol;
            message.Timestamp = lastSale.Timestamp;
            message.AccumulatedVolume = lastSale.AccumulatedVolume;
            // Change and PercentageChange are computed by the decoder from the bound frame, and
            // Tick goes through the translator as for price data.
            message.Change = lastSale.Change();
            message.Last = lastSale.Last;
            message.PercentageChange = lastSale.PercentageChange();
            message.Tick = MarketdataEnumValuesTranslator.ToTick(lastSale.Tick);
            message.LastTradeExcode = lastSale.LastTradeExcode;
            lastSale.Clear();
            return message;
        }

        private Trade ReadTrade(byte[] bytes)
        {
            trade.Set(bytes);
            Trade message = new Trade();
            message.Symbol = trade.SymbolKey.Symbol;
            message.Timestamp = trade.SymbolKey.Timestamp;
            // Besides symbol and timestamp, the exchange code is also taken from SymbolKey, as for
            // book orders.
            message.Excode = trade.SymbolKey.Excode;
            message.AccumulatedVolume = trade.AccumulatedVolume;
            message.BuyerId = trade.BuyerId;
            message.Flags = trade.Flags;
            message.Indicator = trade.Indicator;
            message.MatchId = trade.MatchId;
            message.Price = trade.Price;
            // RangeIndicator and Tick are converted through the translator; the remaining trade
            // fields are assigned as the decoder exposes them.
            message.RangeIndicator = MarketdataEnumValuesTranslator.ToRangeIndicator(trade.RangeIndicator);
            message.SellerId = trade.SellerId;
            message.SequenceNumber = trade.SequenceNumber;
            message.Size = trade.Size;
            message.Tick = MarketdataEnumValuesTranslator.ToTick(trade.Tick);
            message.Vwap = trade.Vwap;
            message.OrderExecutions = trade.OrderExecutions;

            trade.Clear();
            return message;
        }

        private Interval ReadInterval(byte[] bytes)
        {
            interval.Set(bytes);
            Interval message = new Interval();
            message.Symbol = interval.SymbolKey.Symbol;
            message.Timestamp = interval.SymbolKey.Timestamp;
            message.High = interval.High;
            message.Last = interval.Last;
            message.LastTime = interval.LastTime;
            message.Low = interval.Low;
            message.Open = interval.Open;
            message.OpenTime = interval.OpenTime;
            message.StartTime = interval.StartTime;
            message.TradeValue = interval.TradeValue;
            message.Volume = interval.Volume;
            // Vwap is derived by the decoder from the bound interval frame, so it is read before
            // Clear like the plain fields.
            message.Vwap = interval.Vwap();
            message.PeriodMs = interval.PeriodMs;
            interval.Clear();
            return message;
        }

        private NethousePosition ReadNethousePosition(byte[] bytes)
        {
            nhposition.Set(bytes);
            NethousePosition message = new NethousePosition();

            message.Symbol = nhposition.SymbolKey.Symbol;
            message.Timestamp = nhposition.SymbolKey.Timestamp;
            message.BuyBlockTransactions = nhposition.BuyBlockTransactions;
            message.BuyBlockValue = nhposition.BuyBlockValue;
            message.BuyBlockVolume = nhposition.BuyBlockVolume;
            message.BuyTransactions = nhposition.BuyTransactions;
            message.BuyValue = nhposition.BuyValue;
            message.BuyVolume = nhposition.BuyVolume;
            // The decoder's Mmid becomes MarketMakerId; the buy and sell totals, block and
            // non-block, are copied field for field.
            message.MarketMakerId = nhposition.Mmid;
            message.SellBlockTransactions = nhposition.SellBlockTransactions;
            message.SellBlockValue = nhposition.SellBlockValue;
            message.SellBlockVolume = nhposition.SellBlockVolume;
            message.SellTransactions = nhposition.SellTransactions;
            message.SellValue = nhposition.SellValue;
            message.SellVolume = nhposition.SellVolume;

            nhposition.Clear();
            return message;
        }

        private MMQuote ReadMMQuote(byte[] bytes)
        {
            mmquote.Set(bytes);
            MMQuote message = new MMQuote();

            message.Symbol = mmquote.SymbolKey.Symbol;
            message.Timestamp = mmquote.SymbolKey.Timestamp;
            message.AskChange = mmquote.AskChange;
            message.AskPrice = mmquote.AskPrice;
            message.AskSize = mmquote.AskSize;
            message.BidChange = mmquote.BidChange;
            message.BidPrice = mmquote.BidPrice;
            message.BidSize = mmquote.BidSize;
            message.Indicator = mmquote.Indicator;
            message.MarketMakerId = mmquote.Mmid;
            message.SharesPerSizeUnit = mmquote.SharesPerSizeUnit;

            mmquote.Clear();
            return message;
        }

        private BookOrder ReadBookOrder(byte[] bytes)
        {
            bookorder.Set(bytes);
            BookOrder message = new BookOrder();
            message.Symbol = bookorder.SymbolKey.Symbol;
            message.Excode = bookorder.SymbolKey.Excode;
            message.Timestamp = bookorder.SymbolKey.Timestamp;
            message.Flags = bookorder.Flags;
            message.LastUpdate = bookorder.LastUpdate;
            message.MarketMakerId = bookorder.Mmid;
            message.OrderId = bookorder.OrderId;
            // OrderReference is computed by a decoder method; OrderSide and OrderChangeType are
            // mapped to message types by the translator, while Flags and IsDisplay pass through.
            message.OrderReference = bookorder.OrderReference();
            message.OrderSide = MarketdataEnumValuesTranslator.ToOrderSide(bookorder.OrderSide);
            message.Price = bookorder.Price;
            message.Size = bookorder.Size;
            message.IsDisplay = bookorder.IsDisplay;
            message.OrderChangeType = MarketdataEnumValuesTranslator.ToChangeType(bookorder.OrderChangeType);

            bookorder.Clear();
            return message;
        }

        private BookDelete ReadBookDelete(byte[] bytes)
        {
            bookdelete.Set(bytes);
            BookDelete message = new BookDelete();
            message.Symbol = bookdelete.Symbol;
            // The timestamp comes from the decoder's OrderKey part, not from a SymbolKey as in
            // ReadBookOrder, and the order itself is identified only through OrderReference.
            message.Timestamp = bookdelete.OrderKey.Timestamp;
            message.OrderReference = bookdelete.OrderReference();

            bookdelete.Clear();
            return message;
        }

        private PurgeBook ReadPurgeBook(byte[] bytes)
        {
            purgebook.Set(bytes);
            PurgeBook message = new PurgeBook();
            // Only the symbol is copied; no other field is taken from the frame.
            message.Symbol = purgebook.Symbol;

            purgebook.Clear();
            return message;
        }

        private DerivativeInfo ReadDerivativeInfo(byte[] bytes)
        {
            derivativeinfo.Set(bytes);
            // Built with an object initialiser straight from the decoder's properties; the
            // decoder's Expiration fills the message's Exiration property.
            return new DerivativeInfo()
            {
                Symbol = derivativeinfo.Symbol,
                RootSymbol = derivativeinfo.RootSymbol,
                Exiration = derivativeinfo.Expiration,
                OpenInterest = derivativeinfo.OpenInterest,
                Delivery = derivativeinfo.Delivery,
                ContractSize = derivativeinfo.ContractSize,
                CallPutIndicator = derivativeinfo.CallPutIndicator,
                MinTickSize = derivativeinfo.MinTickSize
            };
        }

        private LimitUpLimitDown ReadLimitUpLimitDown(byte[] bytes)
        {
            limitUpLimitDown.Set(bytes);
            LimitUpLimitDown message = new LimitUpLimitDown();
            message.Symbol = limitUpLimitDown.Symbol;
            // Both booleans are read from the one PriceBandIndicator value, each through its own
            // FLAGS helper, so they are derived independently from a single field.
            message.BidNotExecutable = SelmeRen.Streamer.Melletia.LimitUpLimitDownDecoder.FLAGS.IsBidNotExecutable(limitUpLimitDown.PriceBandIndicator);
            message.AskNotExecutable = SelmeRen.Streamer.Melletia.LimitUpLimitDownDecoder.FLAGS.IsAskNotExecutable(limitUpLimitDown.PriceBandIndicator);
            message.EffectiveTime = limitUpLimitDown.EffectiveTime;
            message.LowerLimit = limitUpLimitDown.LowerLimit;
            message.UpperLimit = limitUpLimitDown.UpperLimit;
            limitUpLimitDown.Clear();
            return message;
        }

        private IVGreeks ReadIVGreeks(byte[] bytes)
        {
            ivGreeks.Set(bytes);
            IVGreeks message = new IVGreeks();
            message.Symbol = ivGreeks.Symbol;
            message.LastCalculation = ivGreeks.LastCalculation;
            message.BidImpliedVolatility = ivGreeks.BidImpliedVolatility;
            message.AskImpliedVolatility = ivGreeks.AskImpliedVolatility;
            message.ImpliedVolatility = ivGreeks.ImpliedVolatility;
            message.Delta = ivGreeks.Delta;
            message.Gamma = ivGreeks.Gamma;
            message.Vega = ivGreeks.Vega;
            message.Rho = ivGreeks.Rho;
            message.Theta = ivGreeks.Theta;
            // Computed here rather than by the decoder: current implied volatility minus the
            // previous-close mid value, only when both are present, otherwise null. For example
            // 0.42 and 0.40 give about 0.02.
            message.ImpliedVolatilityChange = (ivGreeks.ImpliedVolatility != null && ivGreeks.MidImpliedVolatilityPrevClose != null) ? (double?)(ivGreeks.ImpliedVolatility - ivGreeks.MidImpliedVolatilityPrevClose) : null;
            message.Mark = ivGreeks.Mark;
            message.IntrinsicValue = ivGreeks.IntrinsicValue;
            message.ExtrinsicValue = ivGreeks.ExtrinsicValue;
            message.PreviousMark = ivGreeks.PreviousMark;
            message.MarkChange = ivGreeks.MarkChange;
            message.MarkChangePercent = ivGreeks.MarkChangePercent;
            ivGreeks.Clear();
            return message;
        }

        /// <summary>
        /// Same nullable byte-to-enum cast as ToInstrumentType, likewise without checking that the
        /// value is a declared member.
        /// </summary>
        private static ImbalanceType? ToImbalanceType(sbyte? b)
        {
            return b != null ? (ImbalanceType?)(ImbalanceType)((int)b) : null;
        }

        private ImbalanceStatus ReadImbalanceStatus(byte[] bytes)
        {
            imbalanceStatus.Set(bytes);
            ImbalanceStatus message = new ImbalanceStatus();
            message.Symbol = imbalanceStatus.Symbol;
            message.Timestamp = imbalanceStatus.Timestamp;
            message.Size = imbalanceStatus.Size;
            // Side goes through the same order-side translator used for book orders.
            message.Side = MarketdataEnumValuesTranslator.ToOrderSide(imbalanceStatus.Side);
            message.ReferencePrice = imbalanceStatus.ReferencePrice;
            message.ImbalanceType = ToImbalanceType(imbalanceStatus.ImbalanceType);
            message.PairedVolume = imbalanceStatus.Pairedvolume;
            message.NearIndicativePrice = imbalanceStatus.Nearindicativeprice;
            message.FarIndicativePrice = imbalanceStatus.Farindicativeprice;
            // Has to follow the two assignments above, because it reads ReferencePrice and
            // NearIndicativePrice back from the message rather than from the decoder.
            message.PriceVariation = calculatePriceVariation(message.ReferencePrice, message.NearIndicativePrice);
            return message;
        }

        /// <summary>
        /// Returns the absolute gap between the reference and near indicative prices as a percent
        /// of the reference price, rounded to two decimals, or null if either price is missing. For
        /// example reference 30 and near 30.1: 0.1 / 30 * 100 = 0.3333..., times 100 = 33.33,
        /// rounded to 33, divided by 100 = 0.33.
        /// </summary>
        private double? calculatePriceVariation(double? referenceprice, double? nearindicativeprice)
        {
            if (referenceprice == null || nearindicativeprice == null) {
                return null;
            }

            // The division is in double, so a zero reference price gives Infinity, or NaN when
            // both prices are zero, instead of throwing.
            double percent = Math.Abs(referenceprice.Value - nearindicativeprice.Value) / referenceprice.Value * 100;
            // Math.Round with no mode rounds halves to the nearest even number, so a percent of
            // exactly 0.125 becomes 12.5, then 12, then 0.12.
            return Math.Round(percent * 100) / 100;
        }

        private Alert ReadAlert(byte[] bytes)
        {
            alert.Set(bytes);
            Alert message = new Alert();
            message.Symbol = alert.Symbol;
            message.Timestamp = alert.Timestamp;
            // Reuses ToInstrumentType, so an alert with no instrument type keeps null there.
            message.InstrumentType = ToInstrumentType(alert.InstrumentType);
            message.AlertId = alert.AlertId;
            message.TriggerValue = alert.TriggerValue;
            alert.Clear();
            return message;
        }
        
        private OrderExecuted ReadOrderExecuted(byte[] bytes)
        {
            // Every execution field, AggressorSide included, is copied as the decoder exposes it,
            // without going through the translator.
            orderExecuted.Set(bytes);
            OrderExecuted message = new OrderExecuted();
            message.Symbol = orderExecuted.Symbol;
            message.Timestamp = orderExecuted.Timestamp;
            message.Size = orderExecuted.Size;
            message.SequenceNumber = orderExecuted.SequenceNumber;
            message.MatchID = orderExecuted.MatchID;
            message.Price = orderExecuted.Price;
            message.DisplaySize = orderExecuted.DisplaySize;
            message.MarketMakerID = orderExecuted.MarketMakerID;
            message.OrderID = orderExecuted.OrderID;
            message.AggressorSide = orderExecuted.AggressorSide;
            orderExecuted.Clear();
            return message;
        }
        
    }
}
