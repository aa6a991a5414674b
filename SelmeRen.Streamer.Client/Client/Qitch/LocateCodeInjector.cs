/*
 * Keeps a shared map from numeric locate code to symbol and uses it to fill in the Symbol of
 * market data messages that carry only a locate code. SymbolInfo messages feed the map and every
 * other message reads it, so a SymbolInfo must arrive before the messages that use its code.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using SelmeRen.Streamer.Logging;
using SelmeRen.Streamer.Message.Marketdata;
using SelmeRen.Streamer.Message;

namespace SelmeRen.Streamer.Client.Qitch
{
    class LocateCodeInjector
    {
        private static readonly Logger log = LoggerFactory.Get(typeof(LocateCodeInjector));

        private readonly ConcurrentDictionary<int, String> symbols;

        public LocateCodeInjector(ConcurrentDictionary<int, String> symbols) 
        {
            this.symbols = symbols;
        }

        public void InjectLocateCode(MarketdataMessage msg)
        {
            if (msg is SymbolInfo)
            {
                SymbolInfo syminfo = (SymbolInfo)msg;
                if (syminfo.LocateCode.HasValue)
                {
                    // TryAdd keeps the first symbol seen for a code; a later SymbolInfo with the
                    // same code does not replace it.
                    symbols.TryAdd(syminfo.LocateCode.Value, syminfo.Symbol);
                }
            }
            else
            {
                Inject(msg);
            }
        }

        private MarketdataMessage Inject(MarketdataMessage msg){
            if(msg == null){ return null; }
		
		    if (msg.LocateCode.HasValue)
            {
                String symbol = null;
                if (symbols.TryGetValue(msg.LocateCode.Value, out symbol))
                {
                    msg.Symbol = symbol;
                }
                else 
                {
                    log.Warn("Couldn't find symbol for locate code {0}", msg.LocateCode.Value);
                }
            }

            return msg;
        }
    }
}
