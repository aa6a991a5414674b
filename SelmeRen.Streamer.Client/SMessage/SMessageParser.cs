/*
 * Holds wrapped stream messages as chainable value objects that share the IWrappedMessage
 * interface. A BinaryMessage carries one raw payload string alongside its decoded StreamMessage,
 * and its type character can be set. A MessageBlock always reports type 'B' and holds a list of
 * nested wrapped messages instead of a payload, so its Payload() throws. Every setter returns the
 * same instance so that a message can be built in one expression.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SelmeRen.Streamer.SMessage
{
    internal class BinaryMessage : IWrappedMessage
    {
        /// <summary>
        /// Starts as SMessage.MESSAGE_TYPE_DEFAULT until Type(char) is called, whereas
        /// MessageBlock's type is fixed.
        /// </summary>
        private char type = SMessage.MESSAGE_TYPE_DEFAULT;
        private long sequencenumber;
        private long timestamp;
        private int id;
        private char encoding;
        private char mimetype;
        private string payload;
        /// <summary>
        /// Holds the parsed StreamMessage next to the raw payload string. The Decodedpayload()
        /// getter exposes it only as Object.
        /// </summary>
        private SelmeRen.Streamer.Message.StreamMessage decodedPayload;

        public BinaryMessage()
        {
        }

        public char Type() { 
            return type;
        }

        /// <summary>
        /// Each setter returns this, so calls can be chained, for example new
        /// BinaryMessage().Type(t).Id(5).Payload(p).
        /// </summary>
        public BinaryMessage Type(char val)
        {
            type = val;
            return this;
        }
      
        public long Sequencenumber() {
            return sequencenumber;
        }

        public BinaryMessage Sequencenumber(long val)
        {
            sequencenumber = val;
            return this;
        }
        
        public long Timestamp() {
            return timestamp;
        }
        
        public BinaryMessage Timestamp(long val) 
        {
            timestamp = val;
            return this;
        }
         
        public int Id() {
            return id;
        }
        
        public BinaryMessage Id(int val)
        {
            // Enforces the unsigned 16-bit range. 65535 is accepted, while 65536 or -1 throws
            // ArgumentException before the assignment, leaving the stored id unchanged.
            if(val < 0 || val > 65535) { // 0-65535 ushort
                throw new ArgumentException("Id should be within ushort range");
            }
            id = val;
            return this;
        }
        
        public char Encoding() {
            return encoding;
        }
        
        public BinaryMessage Encoding(char val) {
            encoding = val;
            return this;
        }
        
        public char Mimetype() {
            return mimetype;
        }
        
        public BinaryMessage Mimetype(char val) {
            mimetype = val;
            return this;
        }
        
        public string Payload() {
            return payload;
        }
        
        public BinaryMessage Payload(string val)
        {
            payload = val;
            return this;
        }
        
        public Object Decodedpayload() {
            return decodedPayload;
        }
        
        public BinaryMessage Decodedpayload(SelmeRen.Streamer.Message.StreamMessage val)
        {
            decodedPayload = val;
            return this;
        }
    }

    internal class MessageBlock : IWrappedMessage
    {
        public const char TYPEID = 'B';

        private long sequencenumber;
        private long timestamp;
        private int id;
        private char mimetype;
        private char encoding;
        /// <summary>
        /// Null until Messages(list) is called. The list reference is stored as given, so later
        /// changes to that list are visible through Messages().
        /// </summary>
        private List<IWrappedMessage> messages;

        public MessageBlock()
        {
        }

        public char Type()
        {
            return TYPEID;
        }
        
        public long Sequencenumber() {
            return sequencenumber;
        }
        
        public MessageBlock Sequencenumber(long val)
        {
            sequencenumber = val;
            return this;
        }
        
        public long Timestamp() {
            return timestamp;
        }
        
        public MessageBlock Timestamp(long val) {
            timestamp = val;
            return this;
        }
        
        public int Id() {
            return id;
        }
        
        /// <summary>
        /// Unlike BinaryMessage.Id, this setter has no range check, so any int is stored.
        /// </summary>
        public MessageBlock Id(int val)
        {
            id = val;
            return this;
        }
        
        public char Encoding() {
            return encoding;
        }
        
        public MessageBlock Encoding(char val) {
            encoding = val;
            return this;
        }

        public char Mimetype() {
            return mimetype;
        }
        
        public MessageBlock Mimetype(char val) {
            mimetype = val;
            return this;
        }

        public string Payload() {
            // A block carries nested messages rather than a single payload. Callers must check
            // Type() for 'B' and use Messages() instead of calling Payload().
            throw new NotSupportedException("A message block has no single payload");
        }
        
        public List<IWrappedMessage> Messages()
        {
            return messages;
        }

        public MessageBlock Messages(List<IWrappedMessage> val) {
            messages = val;
            return this;
        }
    }
}
