/*
 * Exercises the JSON layer directly on char arrays, always starting at offset 0. Message readers
 * are checked to build typed objects while skipping leading whitespace and any member they have no
 * mapping for. Input that stops early or has trailing text must raise JsonParseException, and a
 * wrong first member must raise JsonMappingException. NumberValue is checked against the range of
 * long, and JsonWriter output is checked under a comma-decimal culture. The private Fields class
 * shows how a JsonReader is extended: register a type id with Add, supply New for the target
 * object, and add a setter for each member.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using SelmeRen.Streamer.Client.Auth;
using SelmeRen.Streamer.Client.Json;
using SelmeRen.Streamer.Json;
using SelmeRen.Streamer.Json.Parser;
using SelmeRen.Streamer.Message.Control;
using Xunit;

namespace SelmeRen.Tests
{
    public class JsonTests
    {
        [Fact]
        public void ReadersSkipLeadingWhitespaceAndMembersTheyDoNotMap()
        {
            // The input begins with a space and a newline. It also nests arrays and objects in
            // members ("extra", "more", "x") that nothing maps, so this passes only if each of
            // those whole values is skipped, including the inner [2] in [1,[2]], and parsing
            // resumes at the next mapped member.
            SubscribeResponse response = (SubscribeResponse)new StreamMessageJsonReader().Read((" \n{\"@T\":\"C3\",\"code\":200,\"extra\":[1,[2]],"
                + "\"entitlements\":[{\"symbol\":\"AAPL\",\"more\":{\"a\":[1]},\"entitlement\":\"RT\",\"x\":1},{\"symbol\":\"MSFT\",\"entitlement\":\"DL\"}],"
                + "\"invalidSymbols\":[\"BAD\"]}").ToCharArray(), 0);
            // Entitlements keep their array order; each one is projected to "symbol entitlement"
            // so that a single assertion covers both fields of both entries.
            Assert.Equal(new[] { "AAPL RT", "MSFT DL" }, response.Subscribed.Select(e => e.Symbol + " " + e.Entitlement));
            Assert.Equal(new[] { "BAD" }, response.InvalidSymbols);

            // The nested "code" object puts unmapped "more" and "detail" members around the mapped
            // value and name, so skipping must also work one level down.
            AuthenticateResponse auth = (AuthenticateResponse)new AuthResponseJsonReader().Read(("\n{\"@c\":\".AuthenticateEnduserResponse\","
                + "\"code\":{\"value\":0,\"more\":{\"a\":1},\"name\":\"OK\",\"detail\":\"x\"},\"sid\":\"S\"}").ToCharArray(), 0);
            Assert.Equal(new object[] { 0, "OK", "S" }, new object[] { auth.Code.Value, auth.Code.Name, auth.Sid });

            // A plain JsonReader knows only the types registered with Add. TypeIdMemberName names
            // the first member whose string picks the mapping, so "F" resolves to Fields.
            JsonReader reader = new JsonReader { TypeIdMemberName = "@T" };
            reader.Add("F", new Fields());
            // The result is the object that Fields.New returned, filled only through the
            // registered "name" setter; "more" and "list" are passed over.
            Dictionary<string, object> fields = (Dictionary<string, object>)reader.Read("{\"@T\":\"F\",\"more\":{\"a\":1},\"list\":[1],\"name\":\"x\"}".ToCharArray(), 0);
            Assert.Equal("x", fields["name"]);
        }

        [Fact]
        public void TruncatedOrTrailingInputAndFirstMembersOtherThanTheTypeIdAreRefused()
        {
            // Three inputs end before the closing brace (after a full member, inside a string,
            // after a colon) and one has a stray character after a complete object. Each must
            // throw rather than yield a partial message.
            foreach (string json in new[] { "{\"@T\":\"C3\",\"code\":200,\"reason\":\"OK\"", "{\"@T\":\"C3\",\"reason\":\"O",
                "{\"@T\":\"C3\",\"code\":", "{\"@T\":\"C3\",\"code\":200}x" })
            {
                Assert.Throws<JsonParseException>(() => new StreamMessageJsonReader().Read(json.ToCharArray(), 0));
            }

            JsonReader reader = new JsonReader { TypeIdMemberName = "@T" };
            reader.Add("F", new Fields());
            // The object is well formed but its first member is not "@T", so the failure is a
            // mapping error, not a parse error.
            Assert.Throws<JsonMappingException>(() => reader.Read("{\"name\":\"F\"}".ToCharArray(), 0));
        }

        [Fact]
        public void NumbersParseToTheEndOfTheirBufferAndPastLongRangeAreRefused()
        {
            // Set is told the length, so "12" with no terminating character still parses to 12.
            Assert.Equal(12, Number("12").Long);
            // Nineteen fractional digits exceed double precision, so the value is compared only to
            // 15 decimal places.
            Assert.Equal(0.123456789012345678, Number("0.1234567890123456789").Double, 15);
            // Both values are above long.MaxValue (9223372036854775807); the 20-digit one is
            // longer, and the 19-digit one has the same length but is larger, so a check on digit
            // count alone would not catch it.
            Assert.Throws<JsonParseException>(() => Number("12345678901234567890"));
            Assert.Throws<JsonParseException>(() => Number("9999999999999999999"));
        }

        /// <summary>
        /// Parses the whole string as one number from offset 0; any parse error is thrown by Set.
        /// </summary>
        private static Number Number(string text)
        {
            return new NumberValue().Set(text.ToCharArray(), 0, text.Length).Value;
        }

        /// <summary>
        /// Minimal mapping whose target is a Dictionary; the setter casts the target back to it and
        /// stores the raw value under "name".
        /// </summary>
        private class Fields : JsonReader.Mapping
        {
            public Fields()
            {
                Add("name", (t, v) => ((Dictionary<string, object>)t)["name"] = v);
            }

            protected override object New()
            {
                return new Dictionary<string, object>();
            }
        }

        [Fact]
        public void WriterWritesNumbersAsJsonInAnyCulture()
        {
            // The culture is saved here and restored in finally so the change cannot leak into
            // other tests on this thread.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                StringBuilder json = new StringBuilder();
                // Under de-DE the default formatting would give 1,5. The expected output keeps
                // '.', writes the float 2.25 exactly, and writes NaN, which JSON cannot represent,
                // as null.
                new JsonWriter().Write(new object[] { 1.5, 2.25f, double.NaN }, json);
                Assert.Equal("[1.5,2.25,null]", json.ToString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
