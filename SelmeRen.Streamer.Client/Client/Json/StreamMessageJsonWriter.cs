/*
 * Serializes outgoing client control messages into JSON character arrays. The constructor
 * registers one static writer per request type with a JsonWriter. Write hands a message to that
 * JsonWriter, which calls the matching writer to fill a shared StringBuilder. Each writer casts
 * its object argument to its own type and opens an object. It then writes a type member keyed by
 * JsonTypeId.MEMBER_NAME with a JsonTypeId.Ctrl constant, followed by the request's fields, and
 * closes the object. Adding a message type needs both a writer method and a Register call here.
 */
using System;
using System.Text;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Json;
using System.Diagnostics.CodeAnalysis;

namespace SelmeRen.Streamer.Client.Json
{
    internal class StreamMessageJsonWriter
    {

        readonly JsonWriter json;
        /// <summary>
        /// Reused for every call. Write clears it first so that text from an earlier message never
        /// appears in the next one.
        /// </summary>
        readonly StringBuilder buffer = new StringBuilder();

        /// <summary>
        /// Each Register call pairs a runtime type with the callback that writes it. The cast at
        /// the top of each callback assumes its object is of the type registered here, so the pairs
        /// must stay matched.
        /// </summary>
        public StreamMessageJsonWriter()
        {
            json = new JsonWriter();
            json.Register(typeof(SubscribeRequest), WriteSubscribeRequest);
            json.Register(typeof(ExchangeSubscribeRequest), WriteExchangeSubscribeRequest);
            json.Register(typeof(NewsSubscribeRequest), WriteNewsSubscribeRequest);
            json.Register(typeof(FlowMessage), WriteFlow);
            json.Register(typeof(StatsMessage), WriteStats);
            json.Register(typeof(AlertSubscribeRequest), WriteAlertSubscribeRequest);
            json.Register(typeof(AuthTokenRequest), WriteAuthTokenRequest);
        }
        /// <summary>
        /// Returns a new array sized to exactly the characters written. The caller keeps a stable
        /// copy even after the shared buffer is cleared and refilled by a later call. For example,
        /// a 40-character object yields a 40-element array.
        /// </summary>
        public char[] Write(StreamMessage msg)
        {
            buffer.Clear();
            json.Write(msg, buffer);
            var result = new char[buffer.Length];
            buffer.CopyTo(0, result, 0, result.Length);
            return result;
        }

        static void WriteSubscribeRequest(object val, JsonWriter.JsonStream json)
        {
            var req = (SubscribeRequest)val;
            // The type member always comes first, before the payload fields. In every writer here,
            // only the final Member call passes true and all earlier ones pass false; keep that
            // pattern when adding or reordering fields.
            json.BeginObject();

            json.Member(JsonTypeId.MEMBER_NAME, JsonTypeId.Ctrl.SUBSCRIBE, false);
            json.Member("action", req.Action, false);
            json.Member("symbols", req.Symbols, false);
            json.Member("types", req.Types, false);
            json.Member("mimetype", req.Mimetype, false);
            json.Member("conflation", req.Conflation, false);
            json.Member("id", req.RequestId, false);
            json.Member("skipHeavyInitialLoad", req.SkipHeavyInitialLoad, false);
            json.Member("intervalPeriod", req.IntervalPeriod, true);

            json.EndObject();
        }

        static void WriteExchangeSubscribeRequest(object val, JsonWriter.JsonStream json)
        {
            var req = (ExchangeSubscribeRequest)val;
            json.BeginObject();

            // Carries an exchange in place of symbols and types, and ends with the request id.
            json.Member(JsonTypeId.MEMBER_NAME, JsonTypeId.Ctrl.EXCHANGE_SUBSCRIBE, false);
            json.Member("action", req.Action, false);
            json.Member("exchange", req.Exchange, false);
            json.Member("mimetype", req.Mimetype, false);
            json.Member("conflation", req.Conflation, false);
            json.Member("id", req.RequestId, true);

            json.EndObject();
        }

        static void WriteNewsSubscribeRequest(object val, JsonWriter.JsonStream json)
        {
            var req = (NewsSubscribeRequest)val;
            json.BeginObject();
              // A news request has no action, mimetype or id. Only the filters and the
              // heavy-initial-load flag follow the type member.
              json.Member(JsonTypeId.MEMBER_NAME, JsonTypeId.Ctrl.NEWS_SUBSCRIBE, false);

             json.Member("newsfilters", req.NewsFilters, false);
             json.Member("skipHeavyInitialLoad", req.SkipHeavyInitialLoad, true);
                        
            json.EndObject();
        }

        static void WriteFlow(object val, JsonWriter.JsonStream json)
        {
            var flow = (FlowMessage)val;
            json.BeginObject();

            json.Member(JsonTypeId.MEMBER_NAME, JsonTypeId.Ctrl.FLOW, false);
            // The sequence number is the only payload field, so it is also the last member.
            json.Member("sequence", flow.Sequence, true);

            json.EndObject();
        }

        static void WriteStats(object val, JsonWriter.JsonStream json)
        {
            var stats = (StatsMessage)val;
            json.BeginObject();

            json.Member(JsonTypeId.MEMBER_NAME, JsonTypeId.Ctrl.STATS, false);
            json.Member("id", stats.RequestId, true);

            json.EndObject();
        }

        static void WriteAlertSubscribeRequest(object val, JsonWriter.JsonStream json)
        {
            var req = (AlertSubscribeRequest)val;
            json.BeginObject();

            json.Member(JsonTypeId.MEMBER_NAME, JsonTypeId.Ctrl.ALERTS_SUBUNSUB, false);
            json.Member("operation", req.Operation, false);
            json.Member("mimetype", req.Mimetype, false);
            json.Member("id", req.RequestId, true);

            json.EndObject();
        }

        static void WriteAuthTokenRequest(object val, JsonWriter.JsonStream json)
        {
            var req = (AuthTokenRequest)val;
            json.BeginObject();

            // AuthParams is passed to Member as is, after AuthMethod and before the request id.
            json.Member(JsonTypeId.MEMBER_NAME, JsonTypeId.Ctrl.AUTH_TOKEN, false);
            json.Member("authMethod", req.AuthMethod, false);
            json.Member("authParams", req.AuthParams, false);
            json.Member("id", req.RequestId, true);

            json.EndObject();
        }
    }
}
