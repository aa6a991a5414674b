/*
 * Exception for JSON that can't be mapped to objects, such as an unknown or missing type id.
 */
using System;

namespace SelmeRen.Streamer.Json
{
	class JsonMappingException : JsonException
	{
		public JsonMappingException (string msg) : base (msg) {}
		public JsonMappingException (string msg, Exception cause) : base (msg, cause) {}
		public JsonMappingException (string fmt, params object[] args) : base (fmt, args) {}
	}
}
