/*
 * A pull parser that walks a char array one event at a time. Each call to `Next` runs state
 * functions, delegates that return the next state, until one sets `doreturn` after filling the
 * caller's `JsonElement` with event type, name, array index, value type and value. `JsonContext`
 * keeps a stack of saved frames so that, after leaving an object, array, member or element, the
 * enclosing name and index are restored. `Init` must be called before `Next`; it resets the
 * context and starts at `ParseRoot`. String and number values keep a reference to the input buffer
 * and a start/end range, and are decoded only when asked for.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SelmeRen.Streamer.Json.Parser {

    /// <summary>
    /// Pull-Parser for reading JSON documents.
    /// </summary>
    internal class JsonPullParser {

        #region Nested type: JsonContext

        /// <summary>
        /// Context for JSON parsing.
        /// </summary>
        private class JsonContext {
            /// <summary>
            /// Stack with traversal state.
            /// </summary>
            /// <remarks>
            /// Each direct object, array or member must be pushed onto the stack.
            /// </remarks>
            private readonly Stack<State> stack;

            /// <summary>
            /// Type of the object currently processed.
            /// </summary>
            private ContextType type;

            /// <summary>
            /// Create JSON context for parsing.
            /// </summary>
            public JsonContext() {
                // An empty stack together with ROOT is the state both before the document starts
                // and after its outermost object or array closes; `Next` relies on this to tell a
                // clean end from a truncated one.
                stack = new Stack<State>();
                type = ContextType.ROOT;
            }

            /// <summary>
            /// Check if at root.
            /// </summary>
            internal bool IsRoot {
                get { return type == ContextType.ROOT; }
            }

            /// <summary>
            /// Check if in object.
            /// </summary>
            internal bool IsObject {
                get { return type == ContextType.OBJECT; }
            }

            /// <summary>
            /// Check if in array.
            /// </summary>
            internal bool IsArray {
                get { return type == ContextType.ARRAY; }
            }

            /// <summary>
            /// Name.
            /// </summary>
            internal StringValue Name { get; private set; }

            /// <summary>
            /// Array index.
            /// </summary>
            internal int ArrayIndex { get; private set; }

            /// <summary>
            /// Enter type.
            /// </summary>
            internal State EnterObject() {
                // The saved frame holds the enclosing type, name and index, and is returned so
                // `ParseBeginObject` can report the object's index in a parent array. `Name` is
                // left unchanged, so BEGIN_OBJECT carries the name of the member that holds the
                // object.
                State s = new State {
                    type = type,
                    name = Name,
                    arrayindex = ArrayIndex
                };
                stack.Push(s);
                type = ContextType.OBJECT;
                return s;
            }

            /// <summary>
            /// Leave type.
            /// </summary>
            internal void LeaveObject() {
                // When the object was a member value or array element, the frame popped first is
                // the one saved by `EnterObject` and has type MEMBER or ARRAYELEMENT. The second
                // pop discards the frame pushed by `Member` or `ArrayElement`, which `EndValue`
                // removes for scalar values. Trace for {"a":{}}: the stack holds ROOT, OBJECT,
                // MEMBER; closing the inner object pops MEMBER and then OBJECT, and closing the
                // outer one pops ROOT.
                State s = stack.Pop();
                if (s.type == ContextType.MEMBER || s.type == ContextType.ARRAYELEMENT) {
                    s = stack.Pop();
                }
                type = s.type;
                Name = s.name;
                ArrayIndex = s.arrayindex;
            }

            /// <summary>
            /// Enter array.
            /// </summary>
            internal State EnterArray() {
                // `ArrayIndex` is reset to -1 so the first `ArrayElement` call raises it to 0. The
                // saved frame keeps the array's own index in its parent for BEGIN_ARRAY and for
                // restoring on exit.
                State s = new State {
                    type = type,
                    name = Name,
                    arrayindex = ArrayIndex
                };
                stack.Push(s);
                type = ContextType.ARRAY;
                if (s.type == ContextType.ARRAY) {
                    Name = null;
                }
                ArrayIndex = -1;
                return s;
            }

            /// <summary>
            /// Leave array.
            /// </summary>
            internal void LeaveArray() {
                // Mirrors `LeaveObject`: a second pop also drops the member or element frame that
                // led into this array, restoring the enclosing object or array.
                State s = stack.Pop();
                if (s.type == ContextType.MEMBER || s.type == ContextType.ARRAYELEMENT) {
                    s = stack.Pop();
                }
                type = s.type;
                Name = s.name;
                ArrayIndex = s.arrayindex;
            }

            /// <summary>
            /// Member.
            /// </summary>
            internal void Member(StringValue name) {
                // Saves the object frame, then sets the member's name and an index of -1, since
                // members have no position. A scalar value later pops this frame with `EndValue`;
                // a nested object or array pops it in `LeaveObject`/`LeaveArray`.
                State s = new State {
                    type = type,
                    name = Name,
                    arrayindex = ArrayIndex
                };
                stack.Push(s);
                type = ContextType.MEMBER;
                Name = name;
                ArrayIndex = -1;
            }

            /// <summary>
            /// Array element.
            /// </summary>
            internal void ArrayElement() {
                // The index is raised before the frame is saved, so the saved frame already holds
                // the new count. When `EndValue` restores it, the array keeps counting from there.
                // For [7,8]: the index goes from -1 to 0 for 7, then to 1 for 8. `Name` is cleared
                // because elements are unnamed.
                ArrayIndex++;
                State s = new State {
                    type = type,
                    name = Name,
                    arrayindex = ArrayIndex
                };
                stack.Push(s);
                type = ContextType.ARRAYELEMENT;
                Name = null;
            }

            /// <summary>
            /// Retrieve state after receiving a value.
            /// </summary>
            internal void EndValue() {
                // Called after a scalar value has been reported. It pops the member or element
                // frame and returns to the enclosing object or array.
                State s = stack.Pop();
                type = s.type;
                Name = s.name;
                ArrayIndex = s.arrayindex;
            }

            /// <summary>
            /// Clear context.
            /// </summary>
            internal void Clear() {
                // Lets one parser instance be reused: `Init` calls this so no frames from an
                // earlier or failed document remain.
                stack.Clear();
                type = ContextType.ROOT;
                Name = null;
                ArrayIndex = -1;
            }

            public override string ToString() {
                StringBuilder sb = new StringBuilder();
                sb.Append(GetType().Name);
                sb.Append("{");
                sb.Append("type=").Append(type);
                sb.Append(", name=").Append(Name);
                sb.Append(", arrayindex=").Append(ArrayIndex);
                sb.Append(", stacksize=").Append(stack.Count);
                sb.Append("}");
                return sb.ToString();
            }

            #region Nested type: State

            /// <summary>
            /// Saved traversal state.
            /// </summary>
            internal struct State {
                /// <summary>
                /// Type.
                /// </summary>
                internal ContextType type;

                /// <summary>
                /// Name.
                /// </summary>
                internal StringValue name;

                /// <summary>
                /// Array index.
                /// </summary>
                internal int arrayindex;

                public override string ToString() {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(GetType().Name);
                    sb.Append("{");
                    sb.Append("type=").Append(type);
                    sb.Append(", name=").Append(name);
                    sb.Append(", arrayindex=").Append(arrayindex);
                    sb.Append("}");
                    return sb.ToString();
                }
            }

            #endregion

            #region Nested type: ContextType

            /// <summary>
            /// Object types. Can be:
            /// <list type="table">
            /// <listheader>
            /// <term>Type</term>
            /// <description>Description</description>
            /// </listheader>
            /// <item><term>ROOT</term><description>The document root and initial state</description></item>
            /// <item><term>OBJECT</term><description>A JSON object</description></item>
            /// <item><term>ARRAY</term><description>A JSON array</description></item>
            /// <item><term>MEMBER</term><description>A member in a JSON object</description></item>
            /// <item><term>ARRAYELEMENT</term><description>An element in a JSON array</description></item>
            /// </list>
            /// </summary>
            internal enum ContextType {
                ROOT,
                OBJECT,
                ARRAY,
                MEMBER,
                ARRAYELEMENT
            }

            #endregion
        }

        #endregion

        #region Nested type: ParseFunction

        /// <summary>
        /// Function that perform the actual  parsing work.
        /// </summary>
        /// <param name="result">Where to fill in the result for a parse event</param>
        /// <param name="doreturn">Flag signalling whether caller should return the result to Next() caller</param>
        /// <returns>parse function to invoke on the next call to Next()</returns>
        private delegate ParseFunction ParseFunction(JsonElement result, ref bool doreturn);

        #endregion

        #region Nested type: ParseResult

        /// <summary>
        /// Parser result.
        /// </summary>
        private class ParseResult {
            internal void Clear() {
                Name = null;
                Value = null;
                Return = false;
            }
            internal StringValue Name { get; set; }
            internal int ArrayIndex { get; set; }
            internal object Value { get; set; }
            internal bool Return { get; set; }
        }

        #endregion

        /// <summary>
        /// Stack for keeping JSON read state.
        /// </summary>
        private readonly JsonContext context;

        /// <summary>
        /// Input data.
        /// </summary>
        private char[] input;

        /// <summary>
        /// Current position in data.
        /// </summary>
        private int pos;

        /// <summary>
        /// Current character.
        /// </summary>
        private char? c;

        /// <summary>
        /// Current state for state machine for parsing.
        /// </summary>
        private ParseFunction parsefunction;

        #region Public Methods

        /// <summary>
        /// Create new JSON parser.
        /// </summary>
        public JsonPullParser() {
            // The context is created once and cleared on each `Init`, not replaced.
            context = new JsonContext();
        }

        /// <summary>
        /// Init JSON parser.
        /// </summary>
        /// <param name="chars">JSON document to parse</param>
        /// <param name="offset">position to start parsing</param>
        public void Init(char[] chars, int offset) {
            // The input must hold at least one character at `offset`, because `c` is primed from
            // it below; an empty tail would leave no first character.
            if (chars == null) {
                throw new ArgumentException("Input cannot be null");
            }
            if (chars.Length == 0) {
                throw new ArgumentException("Input cannot be empty");
            }
            if (offset < 0) {
                throw new ArgumentException("Offset cannot be negative");
            }
            if (offset >= chars.Length) {
                throw new ArgumentException("Offset outside input");
            }
            input = chars;
            context.Clear();
            pos = offset;
            // Priming `c` here lets every state function peek at the current character without
            // consuming it.
            c = chars[offset];
            parsefunction = ParseRoot;
        }

        #endregion

        /// <summary>
        /// Once past the last index, `c` becomes null, and `IsEoi` treats that as end of input.
        /// Further calls are no-ops, so callers can consume at the end without checks.
        /// </summary>
        private void Consume() {
            if (IsEoi()) {
                return;
            }
            pos++;
            c = pos < input.Length ? input[pos] : (char?)null;
        }

        /// <summary>
        /// Throws one message at end of input and another when the character differs. It only
        /// advances on a match.
        /// </summary>
        private void Consume(char expected) {
            if (IsEoi()) {
                throw new JsonParseException("Expected '{0}' at {1} but found end of input", expected, pos);
            }
            if (c != expected) {
                throw new JsonParseException(expected, c.Value, pos);
            }
            Consume();
        }

        /// <summary>
        /// Stops at end of input as well as at the first non-whitespace character, so it is safe to
        /// call after the last token.
        /// </summary>
        private void SkipWs() {
            while (!IsEoi() && JSON.WS(c.Value)) {
                Consume();
            }
        }

        private bool IsEoi() {
            return c == null;
        }

        private bool Is(char expected) {
            return c == expected;
        }

        /// <summary>
        /// Jump to next position in document.
        /// </summary>
        /// <param name="result">Result to populate, with details on where we are</param>
        /// <returns>true if there is a move, false if end of document</returns>
        public bool Next(JsonElement result) {
            // The result is cleared each call, so fields a state function does not set keep no
            // values from the previous event.
            if (result == null) {
                throw new ArgumentException("Result cannot be null");
            }
            result.Clear();

            // Invoke parser actions until it tells the parser to return, or until
            // end of document
            while (!IsEoi()) {
                // After the root object or array closes, `NextMove` returns null. Reaching this
                // point with characters still left means there is content after the document.
                // Trailing whitespace never gets here, because `NextMove` skips it first.
                if (parsefunction == null) {
                    throw new JsonParseException(c.Value, pos); // content after the document
                }
                bool doreturn = false;
                // State functions that set no event, such as `ParseRoot`, `ParseValue` or
                // `ParseComma`, leave `doreturn` false, so several of them can run within a single
                // call.
                parsefunction = parsefunction(result, ref doreturn);
                if (doreturn) {
                    return true;
                }
            }
            // Input ran out while an object or array was still open, for example "{\"a\":1".
            if (!context.IsRoot) {
                throw new JsonParseException("Unexpected end of input at {0}", pos);
            }
            // Reached on the call after the final END_OBJECT or END_ARRAY event, since that
            // event's call returned true.
            return false;
        }

        #region State-functions

        /// <summary>
        /// Only an object or array may start the document. Nothing is consumed here; the begin
        /// function that follows consumes the bracket.
        /// </summary>
        private ParseFunction ParseRoot(JsonElement result, ref bool doreturn) {
            SkipWs();
            switch (c) {
                case JSON.BEGIN_OBJECT:
                    return ParseBeginObject;
                case JSON.BEGIN_ARRAY:
                    return ParseBeginArray;
                default:
                    throw new JsonParseException(c.Value, pos);
            }
        }

        /// <summary>
        /// After reporting BEGIN_OBJECT, `NextMove` peeks at the next character, so "{}" goes
        /// straight to `ParseEndObject`.
        /// </summary>
        private ParseFunction ParseBeginObject(JsonElement result, ref bool doreturn) {
            Consume(JSON.BEGIN_OBJECT);
            JsonContext.State s = context.EnterObject();

            result.Type = JsonElement.JsonElementType.BEGIN_OBJECT;
            result.Name = context.Name;
            result.ArrayIndex = s.arrayindex;
            result.ValueType = JSON.ValueType.UNDEFINED;
            result.Value = null;
            doreturn = true;

            return NextMove();
        }

        /// <summary>
        /// `NextMove` has already skipped whitespace, so the current character should be the quote
        /// that opens the name. The value type is predicted from the character after the colon
        /// without consuming it, and `ParseValue` dispatches on that same character in the next
        /// step.
        /// </summary>
        private ParseFunction ParseMember(JsonElement result, ref bool doreturn) {
            StringValue name = new StringValue();
            ReadString(name);
            context.Member(name);
            SkipWs();
            Consume(JSON.COLON);
            SkipWs();

            result.Type = JsonElement.JsonElementType.MEMBER;
            result.Name = context.Name;
            result.ArrayIndex = context.ArrayIndex;
            result.ValueType = JSON.PredictValueType(c.GetValueOrDefault()); // at the end of input, Next reports it
            result.Value = null;
            doreturn = true;

            return ParseValue;
        }

        /// <summary>
        /// Dispatch only: nothing is consumed or reported here. Whitespace before the value has
        /// already been skipped by `ParseMember`, or by `NextMove` before `ParseArrayElement`.
        /// </summary>
        private ParseFunction ParseValue(JsonElement result, ref bool doreturn) {
            switch (c) {
                case JSON.QUOTE:
                    return ParseString;
                case '-':
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    return ParseNumber;
                case JSON.BEGIN_OBJECT:
                    return ParseBeginObject;
                case JSON.BEGIN_ARRAY:
                    return ParseBeginArray;
                case 't':
                case 'f':
                    return ParseBool;
                case 'n':
                    return ParseNull;
                default:
                    throw new JsonParseException(c.Value, pos);
            }
        }

        /// <summary>
        /// Delimiters are checked first and only peeked at, not consumed. Otherwise the context
        /// decides the next step: a member inside an object, an element inside an array, or null at
        /// root, which ends the document.
        /// </summary>
        private ParseFunction NextMove() {
            SkipWs();
            switch (c) {
                case JSON.COMMA:
                    return ParseComma;
                case JSON.END_OBJECT:
                    return ParseEndObject;
                case JSON.END_ARRAY:
                    return ParseEndArray;
            }

            if (context.IsRoot) {
                return null;
            }
            if (context.IsObject) {
                return ParseMember;
            }
            if (context.IsArray) {
                return ParseArrayElement;
            }
            // Reached when the context is MEMBER or ARRAYELEMENT, which the value states normally
            // leave via `EndValue` before calling here.
            throw new JsonParseException("Invalid state");
        }

        /// <summary>
        /// The result is filled before `EndValue`, so it still carries the member name or element
        /// index. After `EndValue` the context is back at the enclosing object or array for
        /// `NextMove`.
        /// </summary>
        private ParseFunction ParseString(JsonElement result, ref bool doreturn) {
            StringValue val = new StringValue();
            ReadString(val);
            result.Type = JsonElement.JsonElementType.VALUE;
            result.Name = context.Name;
            result.ArrayIndex = context.ArrayIndex;
            result.ValueType = JSON.ValueType.STRING;
            result.Value = val;
            doreturn = true;
            context.EndValue();
            return NextMove();
        }

        /// <summary>
        /// Only the number's extent is found here. Conversion, and any error for text such as
        /// "1.x", happens later, when `NumberValue.Value` is read.
        /// </summary>
        private ParseFunction ParseNumber(JsonElement result, ref bool doreturn) {
            NumberValue val = new NumberValue();
            ReadNumber(val);
            result.Type = JsonElement.JsonElementType.VALUE;
            result.Name = context.Name;
            result.ArrayIndex = context.ArrayIndex;
            result.ValueType = JSON.ValueType.NUMBER;
            result.Value = val;
            doreturn = true;
            context.EndValue();
            return NextMove();
        }

        /// <summary>
        /// Uses the saved frame's index for BEGIN_ARRAY, because `EnterArray` has already reset
        /// `ArrayIndex` to -1 for the array's own elements.
        /// </summary>
        private ParseFunction ParseBeginArray(JsonElement result, ref bool doreturn) {
            Consume(JSON.BEGIN_ARRAY);
            JsonContext.State s = context.EnterArray();

            result.Type = JsonElement.JsonElementType.BEGIN_ARRAY;
            result.Name = context.Name;
            result.ArrayIndex = s.arrayindex;
            result.ValueType = JSON.ValueType.UNDEFINED;
            result.Value = null;
            doreturn = true;
            return NextMove();
        }

        /// <summary>
        /// Emits no event. It only pushes the element frame, raising the index, before the value is
        /// dispatched.
        /// </summary>
        private ParseFunction ParseArrayElement(JsonElement result, ref bool doreturn) {
            context.ArrayElement();
            return ParseValue;
        }

        /// <summary>
        /// The value is stored as a boxed bool in `result.Value`.
        /// </summary>
        private ParseFunction ParseBool(JsonElement result, ref bool doreturn) {
            bool val;
            ReadBool(out val);
            result.Type = JsonElement.JsonElementType.VALUE;
            result.Name = context.Name;
            result.ArrayIndex = context.ArrayIndex;
            result.ValueType = JSON.ValueType.BOOL;
            result.Value = val;
            doreturn = true;
            context.EndValue();
            return NextMove();
        }

        /// <summary>
        /// Reports `ValueType` NULL with a null `Value`; `ValueType` is what distinguishes this
        /// from an unset value.
        /// </summary>
        private ParseFunction ParseNull(JsonElement result, ref bool doreturn) {
            ReadNull();
            result.Type = JsonElement.JsonElementType.VALUE;
            result.Name = context.Name;
            result.ArrayIndex = context.ArrayIndex;
            result.ValueType = JSON.ValueType.NULL;
            result.Value = null;
            doreturn = true;
            context.EndValue();
            return NextMove();
        }

        /// <summary>
        /// No event is emitted; `Next` goes straight on to the next member or element.
        /// </summary>
        private ParseFunction ParseComma(JsonElement result, ref bool doreturn) {
            Consume(JSON.COMMA);
            return NextMove();
        }

        /// <summary>
        /// Fields are filled before `LeaveObject`. At that point `Name` and `ArrayIndex` have been
        /// restored to what they were at BEGIN_OBJECT, so both events carry the same name and
        /// index.
        /// </summary>
        private ParseFunction ParseEndObject(JsonElement result, ref bool doreturn) {
            Consume(JSON.END_OBJECT);
            result.Type = JsonElement.JsonElementType.END_OBJECT;
            result.Name = context.Name;
            result.ArrayIndex = context.ArrayIndex;
            result.ValueType = JSON.ValueType.UNDEFINED;
            result.Value = null;
            doreturn = true;
            context.LeaveObject();
            return NextMove();
        }
        
        /// <summary>
        /// `ArrayIndex` is read only after `LeaveArray`, because inside the array it counts
        /// elements. The restored value is the array's own index in its parent, matching
        /// BEGIN_ARRAY.
        /// </summary>
        private ParseFunction ParseEndArray(JsonElement result, ref bool doreturn) {
            Consume(JSON.END_ARRAY);
            result.Type = JsonElement.JsonElementType.END_ARRAY;
            result.Name = context.Name;
            result.ValueType = JSON.ValueType.UNDEFINED;
            result.Value = null;
            doreturn = true;
            context.LeaveArray();
            result.ArrayIndex = context.ArrayIndex;
            return NextMove();
        }

        #endregion

        #region Value Performers

        /// <summary>
        /// Escapes are not decoded; the raw range between the quotes is stored. Each backslash
        /// toggles `isescaped`, so in a\\" the pair cancels out and the quote ends the string,
        /// while in a\" the quote is kept. If the input ends without a closing quote, the final
        /// `Consume` throws.
        /// </summary>
        private void ReadString(StringValue val) {
            Consume(JSON.QUOTE);
            int start = pos;
            bool isescaped = false;
            while (!IsEoi()) {
                if (Is(JSON.CHAR_ESCAPE)) {
                    isescaped = !isescaped;
                }
                else if (Is(JSON.QUOTE)) {
                    if (isescaped) {
                        isescaped = false;
                    }
                    else {
                        break;
                    }
                }
                else {
                    isescaped = false;
                }
                Consume();
            }
            val.Set(input, start, pos);
            Consume(JSON.QUOTE);
        }

        /// <summary>
        /// The number ends at whitespace, '}', ']', ',' or end of input, with no checking here. For
        /// "12.5}" the range covers the four characters "12.5".
        /// </summary>
        private void ReadNumber(NumberValue val) {
            int start = pos;
            while (!IsEoi()) {
                if (JSON.WS(c.Value) || c == JSON.END_OBJECT || c == JSON.END_ARRAY || c == JSON.COMMA) {
                    break;
                }
                Consume();
            }
            val.Set(input, start, pos);
        }

        /// <summary>
        /// Each letter is matched in turn, and the first mismatch throws with the expected and
        /// found characters. For example, "tru" followed by a comma fails on 'e'.
        /// </summary>
        private void ReadBool(out bool val) {
            switch (c) {
                case 't':
                    Consume('t');
                    Consume('r');
                    Consume('u');
                    Consume('e');
                    val = true;
                    break;
                case 'f':
                    Consume('f');
                    Consume('a');
                    Consume('l');
                    Consume('s');
                    Consume('e');
                    val = false;
                    break;
                default:
                    throw new JsonParseException(c.Value, pos);
            }
        }

        /// <summary>
        /// Matches "null" letter by letter, and stops at the first wrong character or at end of
        /// input.
        /// </summary>
        private void ReadNull() {
            Consume('n');
            Consume('u');
            Consume('l');
            Consume('l');
        }

        #endregion
    }
}
